// Stand-in for the gallery site www.frame-gallery.example. It listens on 127.0.0.1 and is reached as the
// program's HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the program's addresses stay as they are.
// Settings: --port N (0: any free port; the first line printed names it), --title T (the title page's
// <title>: VISCOM, VISCOM0..VISCOM3), --user NAME:PASSWORD (an account; repeatable), --folder DIR (where
// uploaded photos are stored).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace GalleryServer
{
    internal static class Program
    {
        private const string strSite = "http://www.frame-gallery.example";
        private static string _strTitle = "VISCOM";
        private static string _strFolder = "gallery";
        private static readonly HashSet<string> _accounts = new HashSet<string>();

        private static void Main(string[] args)
        {
            int iPort = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    iPort = int.Parse(args[i + 1]);
                else if (args[i] == "--title")
                    _strTitle = args[i + 1];
                else if (args[i] == "--user")
                    _accounts.Add(args[i + 1]);
                else if (args[i] == "--folder")
                    _strFolder = args[i + 1];
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, iPort);
            listener.Start();
            Console.WriteLine("listening " + listener.LocalEndpoint);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                int iLength = 0;
                for (string strHeader; !string.IsNullOrEmpty(strHeader = reader.ReadLine());)
                {
                    if (strHeader.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        iLength = int.Parse(strHeader.Substring(15).Trim());
                    if (strHeader.StartsWith("Expect: 100-continue", StringComparison.OrdinalIgnoreCase))
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                }
                char[] body = new char[iLength];
                for (int iRead = 0; iRead < iLength;)
                    iRead += Math.Max(1, reader.Read(body, iRead, iLength - iRead));
                if (request.Length < 2)
                    return;

                Uri uri = new Uri(new Uri(strSite), request[1]);
                Console.WriteLine(request[0] + " " + uri.AbsolutePath);
                (int iStatus, string strAnswer) = Answer(uri.AbsolutePath, HttpUtility.ParseQueryString(uri.Query), new string(body));
                byte[] answer = Encoding.UTF8.GetBytes(strAnswer);
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + iStatus + " " + (iStatus == 200 ? "OK" : "Error") +
                    "\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n"));
                stream.Write(answer);
            }
        }

        private static (int, string) Answer(string strPath, NameValueCollection query, string strBody)
        {
            bool bIsLogin = _accounts.Contains(query["username"] + ":" + query["password"]);
            switch (strPath.TrimEnd('/'))
            {
                case "/myoindex.php":
                    return (200, "<html><head><title>" + _strTitle + "</title></head><body>PhotoFrame</body></html>");
                case "/social-galleries/index.php/signup":
                    return (200, "<html><head><title>Sign up</title></head><body>Sign up for a gallery.</body></html>");
                case "/social-galleries/index.php/login2":
                    return (200, bIsLogin ? "success" : "fail");
                case "/social-galleries/index.php/upload":
                    if (!bIsLogin)
                        return (403, "fail");
                    Directory.CreateDirectory(_strFolder);
                    File.WriteAllBytes(Path.Combine(_strFolder, query["username"] + "-" + int.Parse(query["number"]) + ".jpg"), Convert.FromBase64String(strBody));
                    return (200, strSite + "/social-galleries/index.php/gallery/" + Uri.EscapeDataString(query["username"]));
                default:
                    return (404, "not found");
            }
        }
    }
}
