// 替身：代替 Xilium.CefGlue.Wrapper 的消息路由（浏览器进程一侧）。
using System.Collections.Generic;
using System.Threading;

namespace Xilium.CefGlue.Wrapper
{
	public sealed class CefMessageRouterConfig
	{
	}

	public sealed class CefMessageRouterBrowserSide
	{
		private readonly List<Handler> handlers = new List<Handler>();
		private long lastQueryId;

		/// <summary>
		/// This stub ignores the config, unlike CefGlue, whose router takes the page's query
		/// function names from it.
		/// </summary>
		public CefMessageRouterBrowserSide(CefMessageRouterConfig config)
		{
		}

		public void AddHandler(Handler handler)
		{
			handlers.Add(handler);
		}

		public bool OnProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessId sourceProcess, CefProcessMessage message)
		{
			var queryId = Interlocked.Increment(ref lastQueryId);
			foreach (var handler in handlers)
			{
				if (handler.OnQuery(browser, frame, queryId, message.Request, false, new Callback(message)))
				{
					return true;
				}
			}
			message.OnFailure(-1, "Unhandled");
			return true;
		}

		public abstract class Handler
		{
			public virtual bool OnQuery(CefBrowser browser, CefFrame frame, long queryId, string request, bool persistent, Callback callback)
			{
				return false;
			}
		}

		public sealed class Callback
		{
			private readonly CefProcessMessage query;

			internal Callback(CefProcessMessage query)
			{
				this.query = query;
			}

			public void Success(string response)
			{
				query.OnSuccess(response);
			}

			public void Failure(int errorCode, string errorMessage)
			{
				query.OnFailure(errorCode, errorMessage);
			}
		}
	}
}
