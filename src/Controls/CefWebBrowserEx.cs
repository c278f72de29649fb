/*
 * Browser control that creates a CefWebClientEx as its client, so that page cefQuery messages
 * reach the handlers added through SetHandler.
 */
using Xilium.CefGlue.Wrapper;
using Xilium.CefGlue.WindowsForms;

namespace PeltaLin.Client.Controls
{
	public class CefWebBrowserEx : CefWebBrowser
	{
		protected override CefWebClient CreateWebClient()
		{
			return new CefWebClientEx(this);
		}

		/// <summary>
		/// 注册页面 cefQuery 的处理器
		/// </summary>
		public void SetHandler(CefMessageRouterBrowserSide.Handler handler)
		{
			((CefWebClientEx)Client).Router.AddHandler(handler);
		}
	}
}
