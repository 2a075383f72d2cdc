using System.Windows;
using System.Windows.Controls;

namespace PhotoFrame
{    
    public class MyHyperlinkButton: HyperlinkButton    
    {

        /// <summary>
        /// Makes the protected OnClick callable so code can trigger a user-style click.
        /// </summary>
        public void ClickMe()
        {
            this.OnClick();
        }     
    }

}
