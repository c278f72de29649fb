// 替身：代替 CEF 运行时与 Xilium.CefGlue 的核心类型，只含本项目调用的成员。
using System;

namespace Xilium.CefGlue
{
	public static class CefRuntime
	{
		private static bool loaded;

		internal static bool Initialized { get; private set; }

		/// <summary>
		/// In this stub Load only sets a flag, while CefGlue's Load locates and loads the native
		/// CEF library.
		/// </summary>
		public static void Load()
		{
			loaded = true;
		}

		public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
		{
			if (!loaded)
			{
				throw new InvalidOperationException("CEF runtime is not loaded.");
			}
			Initialized = true;
		}

		public static void Shutdown()
		{
			Initialized = false;
		}
	}

	public sealed class CefMainArgs
	{
		/// <summary>
		/// This stub discards the arguments, unlike CefGlue, whose CefMainArgs keeps them for the
		/// runtime.
		/// </summary>
		public CefMainArgs(string[] args)
		{
		}
	}

	public sealed class CefSettings
	{
	}

	public abstract class CefApp
	{
	}

	public sealed class CefBrowserSettings
	{
	}

	public sealed class CefFrame
	{
		internal CefFrame()
		{
		}
	}

	public sealed class CefBrowser
	{
		private readonly Action reload;

		internal CefBrowser(Action reload)
		{
			this.reload = reload;
			MainFrame = new CefFrame();
		}

		internal CefFrame MainFrame { get; private set; }

		public void ReloadIgnoreCache()
		{
			reload();
		}
	}

	public enum CefProcessId
	{
		Browser,
		Renderer,
	}

	/// <summary>
	/// 页面 cefQuery 发往浏览器进程的消息，带着页面的回调
	/// </summary>
	public sealed class CefProcessMessage
	{
		internal string Request;
		internal Action<string> OnSuccess;
		internal Action<int, string> OnFailure;
	}

	public enum CefKeyEventType
	{
		RawKeyDown,
		KeyDown,
		KeyUp,
		Char,
	}

	[Flags]
	public enum CefEventFlags
	{
		None = 0,
		ShiftDown = 1 << 1,
		ControlDown = 1 << 2,
		AltDown = 1 << 3,
	}

	public sealed class CefKeyEvent
	{
		public CefKeyEventType EventType { get; set; }
		public CefEventFlags Modifiers { get; set; }
		public int WindowsKeyCode { get; set; }
	}

	public abstract class CefKeyboardHandler
	{
		protected internal virtual bool OnPreKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr osEvent, out bool isKeyboardShortcut)
		{
			isKeyboardShortcut = false;
			return false;
		}

		protected internal virtual bool OnKeyEvent(CefBrowser browser, CefKeyEvent keyEvent, IntPtr osEvent)
		{
			return false;
		}
	}

	public abstract class CefClient
	{
		protected internal virtual CefKeyboardHandler GetKeyboardHandler()
		{
			return null;
		}

		protected internal virtual bool OnProcessMessageReceived(CefBrowser browser, CefFrame frame, CefProcessId sourceProcess, CefProcessMessage message)
		{
			return false;
		}
	}
}
