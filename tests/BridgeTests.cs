/*
 * Drives the main window's page-to-API bridge through the stub browser's Query and checks that
 * requests reach the local controllers and how failures are reported. A request is a command name,
 * the controller/method path, the JSON body and a final 1, joined by "\r\n#p#". Unknown commands
 * and paths answer 404, and an exception from a controller answers 500. The print test needs a
 * printer named PDF that writes into the PDF folder of the user profile, and pdftotext on the
 * path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xilium.CefGlue.WindowsForms;
using Xunit;

namespace PeltaLin.Client.Tests
{
	public class BridgeTests
	{
		/// <summary>
		/// 像页面的 cefQuery 一样发请求，返回 成功的JSON 或 “错误码 错误信息”
		/// </summary>
		private static string Query(MainForm form, string request)
		{
			string answer = null;
			var browser = Ui.Field<CefWebBrowser>(form, "webContainer");
			// answer is read as soon as Run returns, so this relies on the handler answering
			// synchronously on the UI thread; otherwise the result is null.
			Ui.Run(() => browser.Query(request, json => answer = json, (code, message) => answer = code + " " + message));
			return answer;
		}

		private static string Invoke(MainForm form, string type, string json)
		{
			return Query(form, "PeltaLinApiRequestDoInvoke\r\n#p#" + type + "\r\n#p#" + json + "\r\n#p#1");
		}

		[Fact]
		public void PageQueriesReachTheLocalApi()
		{
			var form = Ui.Open(false);
			Assert.Contains("\"MachineName\":\"" + Environment.MachineName + "\"", Invoke(form, "device/getDeviceInfo", "{}"));
			Assert.StartsWith("404 ", Invoke(form, "Device/Nothing", "{}"));
			Assert.StartsWith("404 ", Invoke(form, "Device/ToString", "{}"));
			// An unknown command gets this fixed message, which names the command and not the
			// path.
			Assert.Equal("404 方法“Other”不存在！", Query(form, "Other\r\n#p#Device/GetDeviceInfo\r\n#p#{}\r\n#p#1"));
			// PrintController throws for an unknown printer, and the exception comes back as a 500
			// answer.
			Assert.StartsWith("500 ", Invoke(form, "Print/Print", "{\"PrinterName\":\"NoSuchPrinter\",\"Content\":\"x\"}"));
			Ui.Run(() => form.Dispose());
		}

		[Fact]
		public void PrintsTheLinesOnThePrinter()
		{
			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
			// Existing PDFs are recorded so that only the file written by this print is picked up.
			var before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf") : new string[0];
			var form = Ui.Open(false);
			Assert.Equal("true", Invoke(form, "Print/Print", "{\"PrinterName\":\"PDF\",\"Content\":\"Receipt 42\\nTotal 9.90\"}"));
			Ui.Run(() => form.Dispose());

			string pdf = null;
			// Polls up to 100 times every 200 ms, about 20 seconds, for the new file to appear.
			for (int i = 0; i < 100 && pdf == null; i++)
			{
				Thread.Sleep(200);
				pdf = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").Except(before).FirstOrDefault() : null;
			}
			// Waits another half second so the file can be finished before pdftotext reads it.
			Thread.Sleep(500);
			// With - as the output name, pdftotext writes the extracted text to standard output.
			var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
			var text = pdftotext.StandardOutput.ReadToEnd();
			Assert.Contains("Receipt 42", text);
			Assert.Contains("Total 9.90", text);
		}
	}
}
