/*
 * Prints text line by line in a 10-point monospace font, on the named printer or the default one,
 * over as many pages as the margins need. The PrintPage handler updates the shared counter next,
 * so each page resumes where the previous one stopped.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace PeltaLin.Business.Controller
{
	public class PrintRequest
	{
		public string PrinterName { get; set; }

		public string Content { get; set; }
	}

	public class PrintController
	{
		/// <summary>
		/// 按行打印内容，打印机名为空时用默认打印机
		/// </summary>
		public bool Print(PrintRequest request)
		{
			// Splits on both \r\n and \n, so a null Content prints a single empty line.
			var lines = (request.Content ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
			int next = 0;
			using (var font = new Font(FontFamily.GenericMonospace, 10))
			using (var document = new PrintDocument())
			{
				if (!string.IsNullOrEmpty(request.PrinterName))
				{
					document.PrinterSettings.PrinterName = request.PrinterName;
				}
				// An unknown printer name fails here, before anything is queued.
				if (!document.PrinterSettings.IsValid)
				{
					throw new InvalidOperationException(string.Format("打印机“{0}”不存在！", request.PrinterName));
				}
				document.PrintPage += (sender, e) =>
				{
					float y = e.MarginBounds.Top;
					float lineHeight = font.GetHeight(e.Graphics);
					for (; next < lines.Length && y + lineHeight <= e.MarginBounds.Bottom; next++)
					{
						e.Graphics.DrawString(lines[next], font, Brushes.Black, e.MarginBounds.Left, y);
						y += lineHeight;
					}
					e.HasMorePages = next < lines.Length;
				};
				document.Print();
			}
			return true;
		}
	}
}
