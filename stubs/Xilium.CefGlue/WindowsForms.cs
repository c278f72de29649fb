// 替身：代替 Xilium.CefGlue.WindowsForms 的浏览器控件。不显示网页，只画出当前地址与加载次数。
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
	public class LoadEndEventArgs : EventArgs
	{
	}

	public class CefWebClient : CefClient
	{
		public CefWebClient(CefWebBrowser core)
		{
		}
	}

	public class CefWebBrowser : Control
	{
		private string address;
		private int loadCount;

		public CefWebBrowser()
		{
			Client = CreateWebClient();
		}

		public event EventHandler<LoadEndEventArgs> LoadEnd;

		public string StartUrl { get; set; }

		public CefBrowserSettings BrowserSettings { get; set; }

		public CefWebClient Client { get; private set; }

		public CefBrowser Browser { get; private set; }

		protected virtual CefWebClient CreateWebClient()
		{
			return new CefWebClient(this);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (Browser == null)
			{
				if (!CefRuntime.Initialized)
				{
					throw new InvalidOperationException("CEF runtime is not initialized.");
				}
				Browser = new CefBrowser(() => NavigateTo(address));
				NavigateTo(StartUrl);
			}
		}

		/// <summary>
		/// This stub raises LoadEnd at once and on the calling thread, while in CefGlue LoadEnd
		/// fires later, when the page has finished loading.
		/// </summary>
		public void NavigateTo(string url)
		{
			address = url;
			loadCount++;
			Invalidate();
			LoadEnd?.Invoke(this, new LoadEndEventArgs());
		}

		public void OpenTool()
		{
			new Form { Text = "DevTools - " + address }.Show();
		}

		/// <summary>
		/// 模拟页面调用 window.cefQuery({ request, onSuccess, onFailure })
		/// </summary>
		public void Query(string request, Action<string> onSuccess, Action<int, string> onFailure)
		{
			var message = new CefProcessMessage { Request = request, OnSuccess = onSuccess, OnFailure = onFailure };
			Client.OnProcessMessageReceived(Browser, Browser.MainFrame, CefProcessId.Renderer, message);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			var handler = Client.GetKeyboardHandler();
			var keyEvent = new CefKeyEvent { EventType = CefKeyEventType.RawKeyDown, WindowsKeyCode = (int)(keyData & Keys.KeyCode) };
			keyEvent.Modifiers = ((keyData & Keys.Shift) != 0 ? CefEventFlags.ShiftDown : 0)
				| ((keyData & Keys.Control) != 0 ? CefEventFlags.ControlDown : 0)
				| ((keyData & Keys.Alt) != 0 ? CefEventFlags.AltDown : 0);
			bool isKeyboardShortcut;
			if (handler != null && (handler.OnPreKeyEvent(Browser, keyEvent, IntPtr.Zero, out isKeyboardShortcut) || handler.OnKeyEvent(Browser, keyEvent, IntPtr.Zero)))
			{
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		// 其余按键交给网页，窗体的 KeyPreview 收不到
		protected override bool ProcessKeyMessage(ref Message m)
		{
			return true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, string.Format("{0}\n{1} load(s) ended", address, loadCount), Font, new Point(8, 8), ForeColor, TextFormatFlags.NoPrefix);
		}
	}
}
