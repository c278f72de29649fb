/*
 * Starts the client: loads and initializes the CEF runtime, registers the settings repository,
 * runs the main window until it closes, and then shuts CEF down. The -debug argument opens the
 * window in debug mode.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xilium.CefGlue;
using PeltaLin.Domain.Repositories;
using PeltaLin.Infrastructure;

namespace PeltaLin.Client
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Init(args);

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm(args.Contains("-debug")));

			CefRuntime.Shutdown();
		}

		/// <summary>
		/// 加载并初始化CEF运行时，注册设置仓储
		/// </summary>
		public static void Init(string[] args)
		{
			// Load must come before Initialize. The tests' UI thread also calls Init, so it must
			// keep working without Main.
			CefRuntime.Load();
			CefRuntime.Initialize(new CefMainArgs(args), new CefSettings(), null, IntPtr.Zero);

			ObjectsContainer.Register<ISystemSettingRepository>(new SystemSettingRepository());
		}
	}
}
