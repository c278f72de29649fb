/*
 * Hosts a WinForms CEF browser inside a WPF window by wrapping it in a WindowsFormsHost placed in
 * `cp`. The browser is sized and anchored in code before hosting, opens its tool window each time
 * a page finishes loading, and navigates to the text-box address when the button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace PeltaLin.Client
{
    /// <summary>
    /// CefWindow2.xaml 的交互逻辑
    /// </summary>
    public partial class CefWindow2 : Window
    {
        private CefWebBrowser cefWebBrowser = new CefWebBrowser();

        public CefWindow2()
        {
            InitializeComponent();

            cefWebBrowser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cefWebBrowser.BrowserSettings = null;
            cefWebBrowser.Location = new System.Drawing.Point(0, 0);
            cefWebBrowser.Name = "cefWebBrowser1";
            cefWebBrowser.Size = new System.Drawing.Size(800, 450);
            cefWebBrowser.StartUrl = "http://localwebsite.peltalin.example/H5-demo/";
            cefWebBrowser.TabIndex = 0;
            cefWebBrowser.Text = "cefWebBrowser1";

            // LoadEnd can fire once per completed load, so the tool window is requested again
            // after every navigation, not just the first.
            cefWebBrowser.LoadEnd += CefWebBrowser_LoadEnd;

            var host = new WindowsFormsHost()
            {
                Child = cefWebBrowser
            };
            // Hosting is needed because CefWebBrowser is a WinForms control and cannot be placed
            // in WPF content directly.
            this.cp.Content = host;
        }


        private void CefWebBrowser_LoadEnd(object sender, LoadEndEventArgs e)
        {
            cefWebBrowser.OpenTool();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Surrounding whitespace is trimmed first; the text is otherwise passed unchanged,
            // with no scheme added.
            cefWebBrowser.NavigateTo(txtUrl.Text.Trim());
        }
    }
}
