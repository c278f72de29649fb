/*
 * Draws a custom title bar with an icon, the title and five 40-pixel glyph buttons at the right
 * edge, and turns left clicks on those buttons into events. Slots are counted from the right edge,
 * and one index drives the hit test, the handler order in OnMouseClick and the glyph order in
 * OnPaint, so all three orders must match. A double click outside the buttons raises
 * TitleDoubleClick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PeltaLin.Client.Controls
{
	/// <summary>
	/// 自绘标题栏：图标、标题，右侧依次为刷新、开发者工具、最小化、最大化/还原、关闭按钮
	/// </summary>
	public class FormHeader : UserControl
	{
		private const int ButtonWidth = 40;
		private const int ButtonCount = 5;

		private Image icon;
		private string title;

		public FormHeader()
		{
			// The buttons are placed relative to the right edge, so the whole control is repainted
			// on every resize.
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.BackColor = Color.White;
		}

		public event EventHandler MinClick;
		public event EventHandler RestoreClick;
		public event EventHandler CloseClick;
		public event EventHandler TitleDoubleClick;
		public event EventHandler RefreshClick;
		public event EventHandler DevToolsClick;

		public Image Icon
		{
			get { return icon; }
			set { icon = value; Invalidate(); }
		}

		public string Title
		{
			get { return title; }
			set { title = value; Invalidate(); }
		}

		// 按钮序号从右往左：0 关闭，1 最大化/还原，2 最小化，3 开发者工具，4 刷新；不在按钮上为 -1
		private int ButtonAt(Point point)
		{
			// Example with Width 1000: X 999 gives 0/40 = 0 (close), X 959 gives 40/40 = 1, X 800
			// gives 199/40 = 4 (refresh), and X 799 gives 5, which is outside. X 1000 gives -1/40,
			// which truncates to 0, and that is why X < Width is also checked.
			int index = (this.Width - 1 - point.X) / ButtonWidth;
			return point.X < this.Width && index < ButtonCount ? index : -1;
		}

		public bool IsInButtonsArea(Point point)
		{
			return ButtonAt(point) >= 0;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			int index = ButtonAt(e.Location);
			if (e.Button == MouseButtons.Left && index >= 0)
			{
				// The array is built on each click so that the current subscribers are read; an
				// event with no subscribers is null and is skipped.
				var handlers = new[] { CloseClick, RestoreClick, MinClick, DevToolsClick, RefreshClick };
				handlers[index]?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (e.Button == MouseButtons.Left && !IsInButtonsArea(e.Location))
			{
				TitleDoubleClick?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (icon != null)
			{
				// The icon is scaled to 16×16, placed 7 pixels from the left and centred
				// vertically.
				e.Graphics.DrawImage(icon, 7, (this.Height - 16) / 2, 16, 16);
			}
			// The title area starts at x 30, after the icon, and ends where the buttons begin; for
			// example, Width 1000 leaves 1000 - 30 - 200 = 770 pixels.
			TextRenderer.DrawText(e.Graphics, title, this.Font, new Rectangle(30, 0, this.Width - 30 - ButtonCount * ButtonWidth, this.Height), this.ForeColor, TextFormatFlags.VerticalCenter);

			var glyphs = new[] { "✕", "☐", "—", "⚙", "↻" };
			for (int i = 0; i < ButtonCount; i++)
			{
				// Slot i covers Width - (i + 1) * 40 up to Width - i * 40, the same range for
				// which ButtonAt returns i.
				var bounds = new Rectangle(this.Width - (i + 1) * ButtonWidth, 0, ButtonWidth, this.Height);
				TextRenderer.DrawText(e.Graphics, glyphs[i], this.Font, bounds, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}
	}
}
