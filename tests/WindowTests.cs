/*
 * Exercises the main window on the shared UI thread: its first state, the debug address bar, the
 * title bar buttons and double click, keyboard shortcuts, the close confirmation and the restoring
 * of saved bounds. Clicks call the header's protected mouse handlers at x offsets from its right
 * edge, and those offsets select FormHeader's slots.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PeltaLin.Client.Controls;
using PeltaLin.Domain.Repositories;
using PeltaLin.Infrastructure;
using Xilium.CefGlue.WindowsForms;
using Xunit;

namespace PeltaLin.Client.Tests
{
	public class WindowTests
	{
		private static void Click(FormHeader header, int x, int clicks = 1)
		{
			// Y is fixed at 10; a click count of 2 goes to OnMouseDoubleClick instead.
			var args = new MouseEventArgs(MouseButtons.Left, clicks, x, 10, 0);
			Ui.Call(header, clicks == 1 ? "OnMouseClick" : "OnMouseDoubleClick", args);
			Ui.Settle();
		}

		[Fact]
		public void StartsMaximizedWithBrowserAtStartUrlAndNoDebugBar()
		{
			var form = Ui.Open(false);
			var browser = Ui.Field<CefWebBrowser>(form, "webContainer");
			Assert.Equal(FormWindowState.Maximized, Ui.Run(() => form.WindowState));
			// address is the stub browser's private field, so this reads the last address it
			// navigated to.
			Assert.Equal(browser.StartUrl, Ui.Field<string>(browser, "address"));
			Assert.False(Ui.Run(() => Ui.Field<TextBox>(form, "txtUrl").Visible));
			Assert.True(Ui.Run(() => Ui.Field<FormHeader>(form, "header").Visible));
			Ui.Run(() => form.Dispose());
		}

		[Fact]
		public void DebugUrlBarNavigatesAddingTheScheme()
		{
			var form = Ui.Open(true);
			var txtUrl = Ui.Field<TextBox>(form, "txtUrl");
			Ui.Run(() => txtUrl.Text = "example.org");
			Ui.Call(txtUrl, "OnKeyDown", new KeyEventArgs(Keys.Return));
			Assert.Equal("http://example.org", Ui.Run(() => txtUrl.Text));
			Assert.Equal("http://example.org", Ui.Field<string>(Ui.Field<CefWebBrowser>(form, "webContainer"), "address"));
			Ui.Run(() => form.Dispose());
		}

		[Fact]
		public void HeaderButtonsActOnTheWindow()
		{
			var form = Ui.Open(false);
			var header = Ui.Field<FormHeader>(form, "header");
			var browser = Ui.Field<CefWebBrowser>(form, "webContainer");
			int loads = 0;
			browser.LoadEnd += (sender, e) => loads++;
			int width = Ui.Run(() => header.Width);

			// width - 60 gives (width - 1 - (width - 60)) / 40 = 59 / 40 = 1, maximize/restore,
			// which turns the maximized window Normal.
			Click(header, width - 60);
			Assert.Equal(FormWindowState.Normal, Ui.Run(() => form.WindowState));
			// Sends the mouse down that comes before a real double click, at x 100 in the title
			// area.
			Ui.Call(header, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 10, 0));
			Click(header, 100, 2);
			Assert.Equal(FormWindowState.Maximized, Ui.Run(() => form.WindowState));
			// width - 180 gives 179 / 40 = 4, refresh, so exactly one load follows.
			Click(header, width - 180);
			Assert.Equal(1, loads);
			// width - 140 gives 139 / 40 = 3, DevTools.
			Click(header, width - 140);
			Assert.NotNull(Ui.DevTools());
			// width - 100 gives 99 / 40 = 2, minimize.
			Click(header, width - 100);
			Assert.Equal(FormWindowState.Minimized, Ui.Run(() => form.WindowState));
			Ui.Run(() => form.Dispose());
		}

		[Fact]
		public void KeysActOnceFromTheBrowserAndFromTheForm()
		{
			var form = Ui.Open(true);
			var browser = Ui.Field<CefWebBrowser>(form, "webContainer");
			int loads = 0;
			browser.LoadEnd += (sender, e) => loads++;

			// F5 from the browser reloads once, Escape leaves the maximized state, F5 from the
			// address box reloads again through the form, and F12 opens DevTools at the start
			// address.
			Ui.Key(browser, Keys.F5);
			Assert.Equal(1, loads);
			Ui.Key(browser, Keys.Escape);
			Assert.Equal(FormWindowState.Normal, Ui.Run(() => form.WindowState));
			Ui.Key(Ui.Field<TextBox>(form, "txtUrl"), Keys.F5);
			Assert.Equal(2, loads);
			Ui.Run(() => Ui.DevTools()?.Dispose());
			Ui.Key(browser, Keys.F12);
			Assert.Equal("DevTools - " + browser.StartUrl, Ui.DevTools().Text);

			// Alt+F4 asks first: Cancel keeps the window, OK disposes it. The answer is queued
			// before the key because the box blocks inside Key.
			Ui.AnswerMessageBox(DialogResult.Cancel);
			Ui.Key(browser, Keys.F4 | Keys.Alt);
			Assert.True(Ui.Run(() => form.Visible));
			Ui.AnswerMessageBox(DialogResult.OK);
			Ui.Key(browser, Keys.F4 | Keys.Alt);
			Assert.True(Ui.Run(() => form.IsDisposed));
		}

		[Fact]
		public void CloseAsksAndTheNextStartRestoresTheSavedBounds()
		{
			var form = Ui.Open(false);
			// Form.Width - 62 hits slot 61 / 40 = 1, maximize/restore, when the header is as wide
			// as the form, so the bounds below apply to a Normal window.
			Click(Ui.Field<FormHeader>(form, "header"), Ui.Run(() => form.Width) - 62);
			Ui.Run(() => form.Bounds = new System.Drawing.Rectangle(100, 80, 900, 650));
			Ui.Settle();

			// Close asks first, and the box blocks inside Close, so the answer is queued
			// beforehand.
			Ui.AnswerMessageBox(DialogResult.Cancel);
			Ui.Run(() => form.Close());
			Assert.False(Ui.Run(() => form.IsDisposed));
			Ui.AnswerMessageBox(DialogResult.OK);
			Ui.Run(() => form.Close());
			Assert.True(Ui.Run(() => form.IsDisposed));

			// Reopening without clearing settings restores the saved Normal state and the 900×650
			// size.
			form = Ui.Open(false, false);
			Assert.Equal(FormWindowState.Normal, Ui.Run(() => form.WindowState));
			Assert.Equal(new System.Drawing.Size(900, 650), Ui.Run(() => form.Size));
			// A title double click maximizes again, and that state is saved on close, so the next
			// start is maximized.
			Click(Ui.Field<FormHeader>(form, "header"), 100, 2);
			Ui.AnswerMessageBox(DialogResult.OK);
			Ui.Run(() => form.Close());

			form = Ui.Open(false, false);
			Assert.Equal(FormWindowState.Maximized, Ui.Run(() => form.WindowState));
			Ui.Run(() => form.Dispose());
		}

		[Fact]
		public void BrokenSavedBoundsAreLogged()
		{
			Ui.ClearSettings();
			// Stores text that is not valid JSON under formLocation; opening the window then logs
			// a JsonReaderException and falls back to the Normal state.
			ObjectsContainer.GetObject<ISystemSettingRepository>(false).Set("formLocation", "{broken", "");
			var form = Ui.Open(false, false);
			Assert.Contains("JsonReaderException", File.ReadAllText(Path.Combine(Ui.DataFolder, "error.log")));
			Assert.Equal(FormWindowState.Normal, Ui.Run(() => form.WindowState));
			Ui.Run(() => form.Dispose());
		}
	}
}
