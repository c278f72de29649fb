/*
 * Appends each exception with a timestamp to error.log in the per-user application data folder,
 * and creates the folder when it is missing.
 */
using System;
using System.IO;

namespace PeltaLin.Infrastructure
{
	public static class LogUtils
	{
		private static readonly object writeLock = new object();

		/// <summary>
		/// 把异常追加到应用数据目录下的 error.log
		/// </summary>
		public static void LogError(Exception ex)
		{
			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PeltaLin");
			// The lock stops callers on different threads of this process, such as the pipe
			// listener, from interleaving their appends.
			lock (writeLock)
			{
				Directory.CreateDirectory(folder);
				File.AppendAllText(Path.Combine(folder, "error.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, ex, Environment.NewLine));
			}
		}
	}
}
