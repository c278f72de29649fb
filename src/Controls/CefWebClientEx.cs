/*
 * Browser client that owns a message router and passes every process message to it. It returns the
 * keyboard handler that was set last, which is null until SetKeyboardHandler is called.
 */
using Xilium.CefGlue;
using Xilium.CefGlue.Wrapper;
using Xilium.CefGlue.WindowsForms;

namespace PeltaLin.Client.Controls
{
	public class CefWebClientEx : CefWebClient
	{
		private CefKeyboardHandler keyboardHandler;

		public CefWebClientEx(CefWebBrowser core)
			: base(core)
		{
			Router = new CefMessageRouterBrowserSide(new CefMessageRouterConfig());
		}

		public CefMessageRouterBrowserSide Router { get; private set; }

		public void SetKeyboardHandler(CefKeyboardHandler handler)
		{
			keyboardHandler = handler;
		}

		protected override CefKeyboardHandler GetKeyboardHandler()
		{
			// Null means the client has no keyboard handler, so no key event is intercepted.
			return keyboardHandler;
		}

		protected override bool OnProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessId sourceProcess, CefProcessMessage message)
		{
			return Router.OnProcessMessageReceived(browser, frame, sourceProcess, message);
		}
	}
}
