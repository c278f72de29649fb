/*
 * Acts as another process: it sends single lines over the named pipe that the running application
 * listens on, then checks each reply and its effect on the window.
 */
using System.IO;
using System.IO.Pipes;
using Xilium.CefGlue.WindowsForms;
using Xunit;

namespace PeltaLin.Client.Tests
{
	public class RemoteTests
	{
		private static string Send(string line)
		{
			using (var pipe = new NamedPipeClientStream(".", "PELTALIN_APPUSER_SM_OISDJFAK", PipeDirection.InOut))
			{
				pipe.Connect(5000);
				new StreamWriter(pipe) { AutoFlush = true }.WriteLine(line);
				return new StreamReader(pipe).ReadLine();
			}
		}

		[Fact]
		public void OtherProcessesCommandTheWindowOverThePipe()
		{
			var form = Ui.Open(false);
			int loads = 0;
			Ui.Field<CefWebBrowser>(form, "webContainer").LoadEnd += (sender, e) => loads++;
			// Closes any DevTools window left by earlier tests, so that the NotNull check proves
			// this command opened one.
			Ui.Run(() => Ui.DevTools()?.Dispose());

			Assert.Equal("true", Send("RemoteCommandService.StartWebTool"));
			// The command takes effect on the UI thread, so the test waits for the message queue
			// before checking.
			Ui.Settle();
			Assert.NotNull(Ui.DevTools());
			// ForceRefresh returns nothing, so its reply is the JSON text null, while StartWebTool
			// replied true.
			Assert.Equal("null", Send("RemoteCommandService.ForceRefresh"));
			Ui.Settle();
			Assert.Equal(1, loads);
			Assert.StartsWith("error: ", Send("RemoteCommandService.ToString"));
			Ui.Run(() => form.Dispose());
		}
	}
}
