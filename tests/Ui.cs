/*
 * Gives all tests one UI thread. The static constructor starts an STA background thread that
 * initializes the program as Main does, creates a host control and runs a message loop, and Run
 * marshals work onto that thread through the host. Open shows a MainForm there. Field, Call and
 * Key reach private fields, protected methods and key handling by reflection. Settle, DevTools and
 * AnswerMessageBox wait for the window and respond to it. Parallel runs are off because every test
 * shares this thread, the data folder and the pipe.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PeltaLin.Client;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PeltaLin.Client.Tests
{
	/// <summary>
	/// 程序的界面线程：像 Program 一样初始化一次，测试通过 Run 在这个线程上操作窗口
	/// </summary>
	public static class Ui
	{
		private static readonly Control host;

		/// <summary>
		/// Same folder in which LogUtils and SystemSettingRepository write, so clearing it also
		/// clears the log.
		/// </summary>
		public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PeltaLin");

		static Ui()
		{
			// The constructor blocks until the host has a handle, because Invoke on a control
			// without one fails.
			var ready = new ManualResetEvent(false);
			Control created = null;
			var thread = new Thread(() =>
			{
				Program.Init(new string[0]);
				created = new Control();
				// CreateControl forces the handle onto this thread, so Invoke runs delegates here.
				created.CreateControl();
				ready.Set();
				// Application.Run without a form loops for the life of the process; IsBackground
				// still lets the test runner exit.
				Application.Run();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			ready.WaitOne();
			host = created;
		}

		public static T Run<T>(Func<T> func)
		{
			// Invoke blocks until the delegate finishes on the UI thread and rethrows its
			// exceptions in the caller.
			return (T)host.Invoke(func);
		}

		public static void Run(Action action)
		{
			host.Invoke(action);
		}

		/// <summary>
		/// 让界面线程处理完已投递的消息
		/// </summary>
		public static void Settle()
		{
			// Two rounds of a quarter-second sleep followed by DoEvents, so that work posted
			// during the first round is also processed.
			for (int i = 0; i < 2; i++)
			{
				Thread.Sleep(250);
				Run(() => Application.DoEvents());
			}
		}

		public static void ClearSettings()
		{
			if (Directory.Exists(DataFolder))
			{
				Directory.Delete(DataFolder, true);
			}
		}

		/// <summary>
		/// 打开主窗口；clearSettings 时清掉保存的设置，如同第一次启动
		/// </summary>
		public static MainForm Open(bool isDebug, bool clearSettings = true)
		{
			if (clearSettings)
			{
				ClearSettings();
			}
			var form = Run(() =>
			{
				var f = new MainForm(isDebug);
				f.Show();
				return f;
			});
			Settle();
			return form;
		}

		public static T Field<T>(object obj, string name)
		{
			// Walks up the base types because GetField does not find private fields declared on a
			// base class; an unknown name runs past object and ends in a NullReferenceException.
			for (var type = obj.GetType(); ; type = type.BaseType)
			{
				var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
				if (field != null)
				{
					return (T)field.GetValue(obj);
				}
			}
		}

		/// <summary>
		/// 像消息循环一样把按键交给有焦点的控件：先 PreProcessMessage，未处理再分发（KeyPreview）
		/// </summary>
		public static void Key(Control target, Keys keys)
		{
			Run(() =>
			{
				// 0x100 and 0x104 are the Win32 WM_KEYDOWN and WM_SYSKEYDOWN messages; Alt
				// combinations are sent as the second one.
				var msg = Message.Create(target.Handle, (keys & Keys.Alt) != 0 ? 0x104 : 0x100, (IntPtr)(int)keys, IntPtr.Zero);
				// PreProcessMessage covers ProcessCmdKey; only when it declines is
				// ProcessKeyMessage called, which offers the key to the form's KeyPreview.
				if (!target.PreProcessMessage(ref msg))
				{
					typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { msg });
				}
			});
			Settle();
		}

		public static Form DevTools()
		{
			// Returns the most recently opened form whose title starts with the DevTools prefix,
			// or null.
			return Run(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Text.StartsWith("DevTools - ")));
		}

		/// <summary>
		/// 在界面线程上调用控件受保护的方法，如 OnMouseClick
		/// </summary>
		public static void Call(object obj, string method, params object[] args)
		{
			Run(() => obj.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(obj, args));
		}

		/// <summary>
		/// 下一个弹出的消息框以 result 作答
		/// </summary>
		public static void AnswerMessageBox(DialogResult result)
		{
			// A Windows Forms timer ticks on the UI thread, so it keeps firing while a modal box
			// runs its own message loop.
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				// The first modal form is taken as the box; setting DialogResult closes it with
				// that answer, and the timer is disposed after the first answer.
				var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
				if (box != null)
				{
					timer.Dispose();
					box.DialogResult = result;
				}
			};
			Run(() => timer.Start());
		}
	}
}
