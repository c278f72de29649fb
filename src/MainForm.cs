/*
 * Runs a borderless main window around an embedded CEF browser, drawing its own header and doing
 * its own hit-testing, maximize and restore. Page script reaches a local HttpServer through
 * CommandHandler, and key presses inside the browser are routed through KeyboardHandler into
 * ProcessKeyboard. A RemoteServer exposes refresh and dev-tools commands to other callers. Those
 * calls, like the CEF callbacks, may arrive off the UI thread, so form actions are marshalled with
 * BeginInvoke. normalLocation and normalSize carry the non-maximized bounds between
 * PrepareForMaximize, PrepareForRestore, SaveBounds and ResumeBounds.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xilium.CefGlue.Wrapper;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;
using PeltaLin.Client.Controls;
using PeltaLin.Business.Controller;
using PeltaLin.Comm.Http;
using PeltaLin.Comm.Remote;
using PeltaLin.Comm;
using PeltaLin.Comm.Serialize;
using PeltaLin.Infrastructure;

namespace PeltaLin.Client
{
	public class MainForm : Form
	{
		/// <summary>
		/// Intercepts browser key events before the page sees them, so form shortcuts still work
		/// while the browser has focus.
		/// </summary>
		private class KeyboardHandler : CefKeyboardHandler
		{
			private MainForm form;

			public KeyboardHandler(MainForm form)
			{
				this.form = form;
			}

			protected override bool OnPreKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr osEvent, out bool isKeyboardShortcut)
			{
				isKeyboardShortcut = false;
				// Only key-down events are mapped; key-up and char events always fall through to
				// the page.
				if (keyEvent.EventType == CefKeyEventType.KeyDown || keyEvent.EventType == CefKeyEventType.RawKeyDown)
				{
					// The key code and modifier flags are folded into one Keys value, e.g. Alt
					// held with F4 gives Keys.F4 | Keys.Alt, which is the exact value
					// ProcessKeyboard compares against.
					Keys keys = (Keys)keyEvent.WindowsKeyCode;
					if ((keyEvent.Modifiers & CefEventFlags.AltDown) != 0)
					{
						keys |= Keys.Alt;
					}
					if ((keyEvent.Modifiers & CefEventFlags.ControlDown) != 0)
					{
						keys |= Keys.Control;
					}
					if ((keyEvent.Modifiers & CefEventFlags.ShiftDown) != 0)
					{
						keys |= Keys.Shift;
					}
					// Returning true consumes the key so the page never receives it.
					return form.ProcessKeyboard(keys);
				}

				return false;
			}
			protected override bool OnKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr osEvent)
			{
				return false;
			}
		}

		/// <summary>
		/// Answers message-router queries from page script by forwarding them to the form's
		/// HttpServer and returning JSON.
		/// </summary>
		class CommandHandler : CefMessageRouterBrowserSide.Handler
		{
			private MainForm form;

			public CommandHandler(MainForm form)
			{
				this.form = form;
			}

			public override bool OnQuery(CefBrowser browser, CefFrame frame, long queryId, string request, bool persistent, CefMessageRouterBrowserSide.Callback callback)
			{
				// Segments are split on the literal separator; the first three give the command
				// name, the target type and the JSON body.
				var parts = request.Split(new string[] { "\r\n#p#" }, StringSplitOptions.None);
				// Only requests that split into more than three segments are handled; shorter ones
				// get neither Success nor Failure but are still reported as handled.
				if (parts.Length > 3)
				{
					string command = parts[0];
					var type = parts[1];
					var json = parts[2];
					if (string.Equals(command, "PeltaLinApiRequestDoInvoke", StringComparison.OrdinalIgnoreCase))
					{
						try
						{
							var result = form.server.MockRequest(type, json, HttpMethodType.Post);

							var resultJson = JsonSerializer.Serialize(result);
							callback.Success(resultJson);
						}
						catch (ArgumentOutOfRangeException ex)
						{
							// ArgumentOutOfRangeException from MockRequest is reported as 404;
							// every other exception becomes 500 with its message.
							callback.Failure(404, ex.Message);
						}
						catch (Exception ex)
						{
							callback.Failure(500, ex.Message);
						}
					}
					else
					{
						callback.Failure(404, string.Format("方法“{0}”不存在！", command));
					}
				}
				// True is returned on every path, so no other router handler sees the query.
				return true;
			}
		}

		/// <summary>
		/// Sequential layout keeps the field order identical to the Win32 structure, five POINT
		/// pairs back to back.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct MINMAXINFO
		{
			public POINT ptReserved;
			public POINT ptMaxSize;
			public POINT ptMaxPosition;
			public POINT ptMinTrackSize;
			public POINT ptMaxTrackSize;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct POINT
		{
			public int x;
			public int y;
		}



		private FormHeader header = null;
		/// <summary>
		/// Serves the JSON requests routed from page script; providers are registered in the
		/// constructor.
		/// </summary>
		private HttpServer server;

		/// <summary>
		/// Bounds to return to when leaving the maximized state, and the bounds saved while
		/// maximized.
		/// </summary>
		private Point normalLocation;
		private Size normalSize;
		private Icon originIcon;

		// 边缘拖拽
		private const int ResizeGripSize = 12;
		/// <summary>
		/// Padding applied in the normal state so the resize band is not covered by child controls;
		/// maximizing sets it to zero.
		/// </summary>
		private const int PaddingForResize = 2;
		/// <summary>
		/// Gap left around the header and main panel on every side.
		/// </summary>
		private const int BorderVisualSize = 1;


		/// <summary>
		/// True between the start and end of a system move or size loop, so OnSizeChanged skips
		/// layout while dragging.
		/// </summary>
		private bool _isResizing = false;


		private const int WM_NCHITTEST = 0x84;
		private const int HTLEFT = 10;
		private const int HTRIGHT = 11;
		private const int HTTOP = 12;
		private const int HTTOPLEFT = 13;
		private const int HTTOPRIGHT = 14;
		private const int HTBOTTOM = 15;
		private const int HTBOTTOMLEFT = 16;
		private const int HTBOTTOMRIGHT = 17;

		RemoteServer cmdServer;

		private bool isDebug;

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int flags);
		[DllImport("user32.dll")]
		private static extern bool ReleaseCapture();
		private const int WM_NCLBUTTONDOWN = 0xA1;
		private const int HTCAPTION = 0x2;
		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);



		/// <summary>
		/// Order matters: the header must exist before the border is removed and LayoutMainPanel
		/// runs, and the browser client must exist before the handler is attached.
		/// </summary>
		public MainForm(bool isDebug)
		{
			InitializeComponent();
			this.isDebug = isDebug;

			this.SuspendLayout();

			// 开启双缓冲
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.UpdateStyles();

			InitHeaderControl();

			FormBorderStyle = FormBorderStyle.None;
			this.Padding = new Padding(PaddingForResize);

			this.MinimumSize = new Size(800, 600);
			this.header.Visible = true;

			// 不在debug环境的情况下，隐藏所有调试控件
			if (!isDebug)
			{
				var controls = new Control[] { lblUrl, txtUrl, btnGo, btnRefresh, btnOpenWebTool };

				foreach (var control in controls)
				{
					control.Visible = false;
				}

				// Outside debug the browser takes over the space of the hidden address bar: its
				// top goes to 0 and its height to its old bottom, e.g. top 63 and height 609
				// become top 0 and height 672.
				int width = this.webContainer.Width;
				int height = this.webContainer.Bottom;
				this.webContainer.SetBounds(0, 0, width, height, BoundsSpecified.Y | BoundsSpecified.Height);
			}

			LayoutMainPanel();

			this.ResumeLayout();

			server = new HttpServer();
			server.RegisterProvider(new DeviceController());
			server.RegisterProvider(new PrintController());


			// Started here and stopped in Dispose; calls can arrive on non-UI threads.
			cmdServer = new RemoteServer("PELTALIN_APPUSER_SM_OISDJFAK");
			cmdServer.RegisterService(new RemoteCommandService(this));
			cmdServer.Start();


			webContainer.BrowserSettings = new CefBrowserSettings();

			// 注册和JS交互
			webContainer.SetHandler(new CommandHandler(this));

			this.StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// Places the header and panel from the client size. With a 1067×670 client and pad 1, the
		/// header sits at (1,1) with size 1065×30, and the panel at y = 31 + 1 = 32 with height 670
		/// − 32 − 1 = 637. Math.Max keeps the sizes from going negative on tiny windows.
		/// </summary>
		private void LayoutMainPanel()
		{
			if (pnlMain == null || header == null) return;
			int pad = BorderVisualSize;

			var headerHeight = 30;
			var headerX = pad; // 左
			var headerY = pad; // 上
			var headerW = Math.Max(0, this.ClientSize.Width - pad * 2); // 右
			header.SetBounds(headerX, headerY, headerW, headerHeight, BoundsSpecified.All);

			int panelX = pad; // 左
			int panelY = header.Bottom + pad; // 上
			int panelW = Math.Max(0, this.ClientSize.Width - pad * 2); // 右
			int panelH = Math.Max(0, this.ClientSize.Height - panelY - pad); // 下
			pnlMain.SetBounds(panelX, panelY, panelW, panelH, BoundsSpecified.All);

			NormalizeMainPanelChildrenLayout();
		}

		/// <summary>
		/// Loads the resource icon lazily and caches it for later restores.
		/// </summary>
		private Icon GetOriginIcon()
		{
			if (originIcon == null)
			{
				originIcon = Properties.Resource.peltalin;
			}
			return originIcon;
		}


		/// <summary>
		/// The header starts hidden; the constructor shows it only after the border style and
		/// padding are set.
		/// </summary>
		private void InitHeaderControl()
		{
			this.header = new FormHeader();
			this.header.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			if (this.Icon != null)
			{
				this.header.Icon = this.Icon.ToBitmap();
			}
			this.header.Title = this.Text;
			this.header.Visible = false;
			this.header.MinClick += Header_MinClick;
			this.header.RestoreClick += Header_RestoreClick;
			this.header.CloseClick += Header_CloseClick;
			this.header.TitleDoubleClick += Header_TitleDoubleClick;
			this.header.RefreshClick += Header_RefreshClick;
			this.header.DevToolsClick += Header_DevToolsClick;
			this.header.MouseDown += Header_MouseDown_MoveWindow;
			try
			{
				// DoubleBuffered is protected, so it is set by reflection; any failure only loses
				// buffering and is ignored.
				typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.SetValue(this.header, true, null);
			}
			catch { }
			
			this.Controls.Add(this.header);
		}

		private void Header_RefreshClick(object sender, EventArgs e)
		{
			this.ForceRefresh();
		}

		private void Header_DevToolsClick(object sender, EventArgs e)
		{
			this.StartWebTool();
		}

		/// <summary>
		/// Children are forced to fill the panel, except in debug, where the browser keeps its
		/// designer bounds below the address bar.
		/// </summary>
		private void NormalizeMainPanelChildrenLayout()
		{
			if (pnlMain == null) return;

			pnlMain.Padding = new Padding(BorderVisualSize);

			foreach (Control ctl in pnlMain.Controls)
			{
				ctl.Margin = Padding.Empty;

				if (ctl is Panel || ctl is UserControl)
				{
					ctl.Dock = DockStyle.Fill;
				}
			}

			// 调试时浏览器留在地址栏下方
			if (webContainer != null && !isDebug)
			{
				webContainer.Dock = DockStyle.Fill;
				webContainer.Margin = Padding.Empty;
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (this._isResizing)
			{
				// 拖动期间不处理布局，释放消息给系统处理伸缩处理。布局上面系统已经处理了
				return;
			}
			// Outside a drag, every size change re-runs the full layout.
			this.LayoutMainPanel();
		}

		// 可移动窗口
		private void Header_MouseDown_MoveWindow(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && this.WindowState == FormWindowState.Normal)
			{
				// 若是双击，交给 Header 处理最大/还原，避免移动窗口把全屏顶回去
				var hdr = sender as FormHeader;
				if (hdr != null && e.Clicks > 1) return;
				if (hdr != null && hdr.IsInButtonsArea(e.Location)) return;

				// Releasing capture and sending a caption button-down hands the drag to the system
				// move loop, just as if a real title bar were dragged.
				ReleaseCapture();
				SendMessage(this.Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
			}
		}

		private void Header_TitleDoubleClick(object sender, EventArgs e)
		{
			if (this.WindowState == FormWindowState.Maximized)
			{
				// 当前处于最大化，双击标题应还原为原始大小
				this.PrepareForRestore();
			}
			else
			{
				// 当前处于正常状态，双击标题进入最大化（但仍保留标题与按钮区域）
				this.PrepareForMaximize(true);
			}
		}

		private void Header_CloseClick(object sender, EventArgs e)
		{
			this.Close();
		}

		private void Header_RestoreClick(object sender, EventArgs e)
		{
			if (this.WindowState == FormWindowState.Maximized)
			{
				this.PrepareForRestore();
			}
			else
			{
				// 普通 -> 最大化（记录当前尺寸，还原时恢复）
				this.PrepareForMaximize(true);
			}
		}

		private void Header_MinClick(object sender, EventArgs e)
		{
			this.WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// While maximized, the saved bounds are the remembered normal ones, so the next start can
		/// restore to a real window size.
		/// </summary>
		private void SaveBounds()
		{
			var repository = ObjectsContainer.GetObject<Domain.Repositories.ISystemSettingRepository>(false);
			var model = new FormLocation();
			if (this.WindowState == FormWindowState.Maximized)
			{
				model.IsMaximized = true;
				model.X = this.normalLocation.X;
				model.Y = this.normalLocation.Y;
				model.Width = this.normalSize.Width;
				model.Height = this.normalSize.Height;
			}
			else
			{
				model.IsMaximized = false;
				model.X = this.Left;
				model.Y = this.Top;
				model.Width = this.Width;
				model.Height = this.Height;
			}
			var json = JsonSerializer.Serialize(model);
			repository.Set("formLocation", json, "");
		}

		/// <summary>
		/// No saved value starts maximized. A saved value with positive size is applied and
		/// remembered as the normal bounds before a saved maximize runs, so restore returns there.
		/// Parse errors are logged, and the current bounds become the normal ones.
		/// </summary>
		private void ResumeBounds()
		{
			var json = ObjectsContainer.GetObject<Domain.Repositories.ISystemSettingRepository>(false).GetValue("formLocation", null);
			bool applied = false;
			if (string.IsNullOrEmpty(json))
			{
				PrepareForMaximize(true);
				applied = true;
			}
			else
			{
				try
				{
					FormLocation loc = JsonSerializer.Deserialize<FormLocation>(json);
					if (loc != null)
					{
						if (loc.Width > 0 && loc.Height > 0)
						{
							this.SetBounds(loc.X, loc.Y, loc.Width, loc.Height, BoundsSpecified.All);
							this.normalLocation = this.Location;
							this.normalSize = this.Size;
							applied = true;
						}
						if (loc.IsMaximized)
						{
							PrepareForMaximize(true);
						}
					}
				}
				catch (Exception ex)
				{
					LogUtils.LogError(ex);
				}
			}

			if (!applied)
			{
				this.normalLocation = Location;
				this.normalSize = Size;
			}
		}

		/// <summary>
		/// Re-queues itself onto the UI thread when called from another thread; does nothing once
		/// the handle is gone or before it exists.
		/// </summary>
		private void DoFormAction(Action action)
		{
			if (this.IsHandleCreated && !this.IsDisposed)
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new Action<Action>(DoFormAction), action);
				}
				else
				{
					if (action != null)
					{
						action.Invoke();
					}
				}
			}
		}

		/// <summary>
		/// Returns whether the key was consumed. Each action is queued, so the Escape result is
		/// read before the restore runs and reflects the still-maximized state.
		/// </summary>
		private bool ProcessKeyboard(Keys key)
		{
			if (key == Keys.Escape)
			{
				DoFormAction(() =>
				{
					if (this.WindowState == FormWindowState.Maximized)
					{
						PrepareForRestore();
					}
				});
				// 未最大化时交给网页
				return this.WindowState == FormWindowState.Maximized;
			}
			else if (key == Keys.F5)
			{
				DoFormAction(() =>
				{
					ForceRefresh();
				});
				return true;
			}
			else if (key == Keys.F12)
			{
				DoFormAction(() =>
				{
					StartWebTool();
				});
				return true;
			}
			else if (key == (Keys.F4 | Keys.Alt))
			{
				DoFormAction(() =>
				{
					Close();
				});
				return true;
			}
			return false;
		}

		/// <summary>
		/// 通过修改 FormBorderStyle 和位置/大小来实现最大化和还原
		/// 避免WS_OVERLAPPEDWINDOW中包含最大化按钮，导致会根据用户Resize系统菜单
		/// </summary>
		/// <param name="recordNormalBound">是否记录当前（非最大化）尺寸</param>
		private void PrepareForMaximize(bool recordNormalBound = true)
		{
			// Bounds must be recorded before they are replaced with the screen rectangle,
			// otherwise restore would return to full screen.
			if (recordNormalBound)
			{
				// 记录处于窗口时的大小与位置，以便还原时恢复
				this.normalLocation = this.Location;
				this.normalSize = this.Size;
			}

			this.SuspendLayout();

			// 先移除标题栏样式，避免 WS_OVERLAPPEDWINDOW 引入的按钮与按钮行为
			this.FormBorderStyle = FormBorderStyle.None;

			this.Padding = new Padding(0);

			this.header.Visible = true;

			LayoutMainPanel();

			// 设置覆盖当前屏幕 
			var screen = Screen.FromControl(this);
			// Full screen bounds are used rather than the working area, so the window also covers
			// the taskbar.
			this.Bounds = new Rectangle(screen.Bounds.X, screen.Bounds.Y, screen.Bounds.Width, screen.Bounds.Height);

			this.WindowState = FormWindowState.Maximized;
			this.ResumeLayout();
		}

		/// <summary>
		/// 恢复到进入最大化之前的样式、大小与位置
		/// </summary>
		private void PrepareForRestore()
		{
			this.SuspendLayout();

			this.FormBorderStyle = FormBorderStyle.None;

			this.Padding = new Padding(PaddingForResize);

			// 恢复Icon与文本
			this.Icon = GetOriginIcon();
			this.ShowIcon = true;
			this.header.Visible = true;



			LayoutMainPanel();

			// Manual start position lets the assigned DesktopBounds take effect instead of
			// recentring.
			this.StartPosition = FormStartPosition.Manual;
			this.DesktopBounds = new Rectangle(this.normalLocation, this.normalSize);

			this.WindowState = FormWindowState.Normal;

			this.ResumeLayout();

		}

		/// <summary>
		/// Returns true once the request is accepted or queued, not when the tool has actually
		/// opened.
		/// </summary>
		public bool StartWebTool()
		{
			if (this.IsHandleCreated && !this.IsDisposed)
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new Action(() =>
					{
						StartWebTool();
					}));
				}
				else
				{
					this.webContainer.OpenTool();
				}
				return true;

			}
			return false;
		}

		public void ForceRefresh()
		{
			if (this.IsHandleCreated && !this.IsDisposed)
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new Action(() =>
					{
						ForceRefresh();
					}));
				}
				else
				{
					// Reloads bypassing the cache, so changed page resources are fetched again.
					this.webContainer.Browser.ReloadIgnoreCache();
				}

			}
		}




		protected override void WndProc(ref Message m)
		{
			// The flag is set on enter and cleared on exit, and layout is applied once at the end
			// of the drag.
			if (m.Msg == 561) // WM_ENTERSIZEMOVE
			{
				_isResizing = true;
			}
			else if (m.Msg == 562) // WM_EXITSIZEMOVE
			{
				_isResizing = false;
				this.LayoutMainPanel(); // 热更新边框尺寸
			}


			// 处理边缘拖拽命中测试（仅在 Normal，且无边框非最大化 时）
			if (m.Msg == WM_NCHITTEST && this.FormBorderStyle == FormBorderStyle.None && this.WindowState == FormWindowState.Normal)
			{
				// LParam packs the screen X in the low word and Y in the high word, which this
				// Point constructor splits.
				var ptScreen = new Point(m.LParam.ToInt32());
				var ptClient = this.PointToClient(ptScreen);
				// With a 1000-pixel client width, X ≤ 12 counts as left and X ≥ 988 as right.
				bool atLeft = ptClient.X <= ResizeGripSize;
				bool atRight = ptClient.X >= this.ClientSize.Width - ResizeGripSize;
				bool atTop = ptClient.Y <= ResizeGripSize;
				bool atBottom = ptClient.Y >= this.ClientSize.Height - ResizeGripSize;

				// Corners are tested before single edges, so a point near two edges gets the
				// diagonal resize.
				if (atLeft && atTop)
				{
					m.Result = (IntPtr)HTTOPLEFT;
					return;
				}
				if (atRight && atTop)
				{
					m.Result = (IntPtr)HTTOPRIGHT;
					return;
				}
				if (atLeft && atBottom)
				{
					m.Result = (IntPtr)HTBOTTOMLEFT;
					return;
				}
				if (atRight && atBottom)
				{
					m.Result = (IntPtr)HTBOTTOMRIGHT;
					return;
				}
				if (atLeft)
				{
					m.Result = (IntPtr)HTLEFT;
					return;
				}
				if (atRight)
				{
					m.Result = (IntPtr)HTRIGHT;
					return;
				}
				if (atTop)
				{
					m.Result = (IntPtr)HTTOP;
					return;
				}
				if (atBottom)
				{
					m.Result = (IntPtr)HTBOTTOM;
					return;
				}
			}

			// 在窗口消息中转换 Maximize / Restore
			if (m.Msg == 0x0112)
			{
				// The low four bits of the command code are used by the system, so they are masked
				// off before comparing.
				int cmd = m.WParam.ToInt32() & 0xFFF0;
				if (cmd == 0xF030) // SC_MAXIMIZE
				{
					// 当用户触发（即使通过系统菜单/任务栏），准备自定义最大化
					if (this.WindowState != FormWindowState.Maximized)
					{
						this.PrepareForMaximize(true);
					}
				}
				else if (cmd == 0xF120) // SC_RESTORE
				{
					if (this.WindowState == FormWindowState.Maximized)
					{
						this.PrepareForRestore();
					}
				}
			}

			base.WndProc(ref m);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// Only KeyCode is passed, without modifier bits, so the Alt+F4 branch matches only via
			// the browser keyboard handler.
			ProcessKeyboard(e.KeyCode);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			((CefWebClientEx)this.webContainer.Client).SetKeyboardHandler(new KeyboardHandler(this));
			// Bounds are restored after the handle exists, since maximizing looks up the screen
			// holding the form.
			ResumeBounds();


		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// Closing is cancelled unless OK is chosen; bounds are saved only on a confirmed
			// close.
			if (MessageBox.Show("您确定要关闭银豹收银台？", "信息", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
			{
				e.Cancel = true;
			}
			else
			{
				SaveBounds();
			}
		}

		private void btnGo_Click(object sender, EventArgs e)
		{
			var url = this.txtUrl.Text;
			if (string.IsNullOrEmpty(url))
			{
				MessageBox.Show("请输入URL地址！");
			}
			else
			{
				if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
					&& !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
					&& !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					url = "http://" + url;
					this.txtUrl.Text = url;
				}
				this.webContainer.NavigateTo(url);
			}
		}

		private void btnOpenWebTool_Click(object sender, EventArgs e)
		{
			this.webContainer.OpenTool();
		}

		private void txtUrl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				btnGo_Click(sender, e);
			}
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			webContainer.Browser.ReloadIgnoreCache();
		}



		#region Windows Form Designer generated code

		private System.Windows.Forms.Label lblUrl;
		private System.Windows.Forms.TextBox txtUrl;
		private System.Windows.Forms.Button btnGo;
		private System.Windows.Forms.Button btnOpenWebTool;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Panel pnlMain;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
		{
			// Stops the remote server started in the constructor before the base disposal.
			if (disposing)
			{
				cmdServer.Stop();
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private CefWebBrowserEx webContainer;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			lblUrl = new System.Windows.Forms.Label();
			txtUrl = new System.Windows.Forms.TextBox();
			btnGo = new System.Windows.Forms.Button();
			btnOpenWebTool = new System.Windows.Forms.Button();
			btnRefresh = new System.Windows.Forms.Button();
			webContainer = new Controls.CefWebBrowserEx();
			pnlMain = new System.Windows.Forms.Panel();
			pnlMain.SuspendLayout();
			SuspendLayout();
			// 
			// lblUrl
			// 
			lblUrl.AutoSize = true;
			lblUrl.Location = new System.Drawing.Point(17, 22);
			lblUrl.Name = "lblUrl";
			lblUrl.Size = new System.Drawing.Size(31, 15);
			lblUrl.TabIndex = 1;
			lblUrl.Text = "URL";
			// 
			// txtUrl
			// 
			txtUrl.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top;
			txtUrl.Location = new System.Drawing.Point(69, 19);
			txtUrl.Name = "txtUrl";
			txtUrl.Size = new System.Drawing.Size(704, 25);
			txtUrl.TabIndex = 2;
			txtUrl.KeyDown += txtUrl_KeyDown;
			// 
			// btnGo
			// 
			btnGo.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top;
			btnGo.Location = new System.Drawing.Point(793, 16);
			btnGo.Name = "btnGo";
			btnGo.Size = new System.Drawing.Size(75, 30);
			btnGo.TabIndex = 3;
			btnGo.Text = "跳转";
			btnGo.UseVisualStyleBackColor = true;
			btnGo.Click += btnGo_Click;
			// 
			// btnOpenWebTool
			// 
			btnOpenWebTool.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top;
			btnOpenWebTool.Location = new System.Drawing.Point(978, 16);
			btnOpenWebTool.Name = "btnOpenWebTool";
			btnOpenWebTool.Size = new System.Drawing.Size(75, 30);
			btnOpenWebTool.TabIndex = 6;
			btnOpenWebTool.Text = "WebTool";
			btnOpenWebTool.UseVisualStyleBackColor = true;
			btnOpenWebTool.Click += btnOpenWebTool_Click;
			// 
			// btnRefresh
			// 
			btnRefresh.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top;
			btnRefresh.Location = new System.Drawing.Point(886, 16);
			btnRefresh.Name = "btnRefresh";
			btnRefresh.Size = new System.Drawing.Size(75, 30);
			btnRefresh.TabIndex = 5;
			btnRefresh.Text = "刷新";
			btnRefresh.UseVisualStyleBackColor = true;
			btnRefresh.Click += btnRefresh_Click;
			// 
			// webContainer
			// 
			webContainer.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
			webContainer.BrowserSettings = null;
			webContainer.Location = new System.Drawing.Point(4, 63);
			webContainer.Margin = new System.Windows.Forms.Padding(4);
			webContainer.Name = "webContainer";
			webContainer.Size = new System.Drawing.Size(1066, 609);
			webContainer.StartUrl = "https://wxservice-crm.peltalin.example/minicrm/?industry=meiye_01&crmType=2#/";
			webContainer.TabIndex = 0;
			webContainer.Text = "webContainer";
			// 
			// pnlMain
			// 
			pnlMain.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
			pnlMain.Controls.Add(txtUrl);
			pnlMain.Controls.Add(webContainer);
			pnlMain.Controls.Add(lblUrl);
			pnlMain.Controls.Add(btnOpenWebTool);
			pnlMain.Controls.Add(btnRefresh);
			pnlMain.Controls.Add(btnGo);
			pnlMain.Location = new Point(-4, 0);
			pnlMain.Name = "pnlMain";
			pnlMain.Size = new Size(1074, 672);
			pnlMain.TabIndex = 7;
			// 
			// MainForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(1067, 670);
			Controls.Add(pnlMain);
			DoubleBuffered = true;
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			KeyPreview = true;
			Margin = new System.Windows.Forms.Padding(4);
			Name = "MainForm";
			Text = "银豹收银台";
			pnlMain.ResumeLayout(false);
			pnlMain.PerformLayout();
			ResumeLayout(false);
		}
		#endregion
	}

	/// <summary>
	/// Exposes the form's refresh and dev-tools actions under the service name
	/// "RemoteCommandService"; the form methods marshal onto the UI thread themselves.
	/// </summary>
	class RemoteCommandService : RemoteService
	{
		private MainForm form;

		public RemoteCommandService(MainForm form)
			: base("RemoteCommandService")
		{
			this.form = form;
		}

		[RemoteMethod]
		public bool StartWebTool()
		{
			return this.form.StartWebTool();
		}

		[RemoteMethod]
		public void ForceRefresh()
		{
			this.form.ForceRefresh();
		}
	}

	/// <summary>
	/// Serialized to JSON under the "formLocation" setting by SaveBounds and read back by
	/// ResumeBounds.
	/// </summary>
	internal class FormLocation
	{
		public Boolean IsMaximized
		{
			get;
			set;
		}

		public int X
		{
			get;
			set;
		}

		public int Y
		{
			get;
			set;
		}

		public int Width
		{
			get;
			set;
		}

		public int Height
		{
			get;
			set;
		}
	}
}
