using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace PhotoFrame.Tests
{
    /// <summary>
    /// Runs the program in the plug-in stand-in on a script of commands, as README's start command does,
    /// with the gallery stand-in (account demo:secret) as its proxy, in a folder of its own.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("photoframe").FullName;

        public string Gallery => Path.Combine(Folder, "gallery");

        /// <summary>What the program printed; title null runs it without the gallery stand-in.</summary>
        public string Run(string strTitle, params string[] commands)
        {
            Process gallery = null;
            ProcessStartInfo plugin = Start("Plugin.dll");
            plugin.Environment.Remove("http_proxy");
            if (strTitle != null)
            {
                gallery = Process.Start(Start("GalleryServer.dll", "--port", "0", "--title", strTitle, "--user", "demo:secret", "--folder", Gallery));
                plugin.Environment["http_proxy"] = "http://" + gallery.StandardOutput.ReadLine().Split(' ')[1];
            }
            plugin.Environment["XDG_DATA_HOME"] = Folder;
            using (Process program = Process.Start(plugin))
            {
                Task<string> output = program.StandardOutput.ReadToEndAsync();
                program.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
                program.StandardInput.Close();
                bool bIsDone = program.WaitForExit(120000);
                gallery?.Kill();
                if (!bIsDone)
                    program.Kill();
                return output.Result;
            }
        }

        private static ProcessStartInfo Start(string strProgram, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, strProgram));
            foreach (string strArgument in args)
                info.ArgumentList.Add(strArgument);
            return info;
        }

        /// <summary>A photo of one colour, written as PNG or JPEG.</summary>
        public string Photo(string strName, int iWidth, int iHeight, byte[] rgb)
        {
            string strPath = Path.Combine(Folder, strName);
            byte[] data = Enumerable.Range(0, iWidth * iHeight).SelectMany(i => rgb).ToArray();
            using (Stream stream = System.IO.File.Create(strPath))
            {
                if (strName.EndsWith(".png"))
                    new ImageWriter().WritePng(data, iWidth, iHeight, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
                else
                    new ImageWriter().WriteJpg(data, iWidth, iHeight, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 95);
            }
            return strPath;
        }

        public string File(string strName) => Path.Combine(Folder, strName);

        /// <summary>The output split at each page line: part i holds the windows of show i and the page of show i - 1.</summary>
        public static string[] Shows(string strOutput) => strOutput.Split("\nMainPage\n");

        public static ImageResult Read(string strPath)
        {
            return ImageResult.FromMemory(System.IO.File.ReadAllBytes(strPath), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
        }

        /// <summary>The RGBA of one pixel.</summary>
        public static byte[] Pixel(ImageResult image, int x, int y)
        {
            return image.Data.Skip((y * image.Width + x) * 4).Take(4).ToArray();
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
