using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using Xilium.CefGlue.WindowsForms;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("PeltaLin.Client.Tests.RemoteTestsFirst", "PeltaLin.Client.Tests")]

namespace PeltaLin.Client.Tests
{
	/// <summary>
	/// 程序每个进程只有一个主窗口；已释放的窗口的管道服务仍在监听，所以管道测试先跑
	/// </summary>
	public class RemoteTestsFirst : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
		{
			return testCollections.OrderBy(c => c.DisplayName.Contains(nameof(RemoteTests)) ? 0 : 1);
		}
	}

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
			Ui.Run(() => Ui.DevTools()?.Dispose());

			Assert.Equal("true", Send("RemoteCommandService.StartWebTool"));
			Ui.Settle();
			Assert.NotNull(Ui.DevTools());
			Assert.Equal("null", Send("RemoteCommandService.ForceRefresh"));
			Ui.Settle();
			Assert.Equal(1, loads);
			Assert.StartsWith("error: ", Send("RemoteCommandService.ToString"));
			Ui.Run(() => form.Dispose());
		}
	}
}
