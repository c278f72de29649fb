/*
 * Serves one-line requests over a named pipe on a background thread. Each connection sends
 * "Service.Method" and gets back one line, either the JSON of the method's result or text starting
 * with "error: ", and is then closed. Services are keyed by ServiceName, so a later registration
 * with the same name replaces the earlier one. Stop sets the flag and disposes the waiting pipe,
 * which breaks WaitForConnection and ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using PeltaLin.Comm.Serialize;
using PeltaLin.Infrastructure;

namespace PeltaLin.Comm.Remote
{
	/// <summary>
	/// 命名管道服务：每个连接读一行“服务名.方法名”，回一行方法结果的JSON或错误信息
	/// </summary>
	public class RemoteServer
	{
		private readonly string name;
		private readonly Dictionary<string, RemoteService> services = new Dictionary<string, RemoteService>();
		private volatile bool stopped;
		private NamedPipeServerStream pipe;

		public RemoteServer(string name)
		{
			this.name = name;
		}

		public void RegisterService(RemoteService service)
		{
			services[service.ServiceName] = service;
		}

		public void Start()
		{
			new Thread(Listen) { IsBackground = true, Name = name }.Start();
		}

		/// <summary>
		/// 停止监听：关闭正在等待连接的管道
		/// </summary>
		public void Stop()
		{
			stopped = true;
			pipe?.Dispose();
		}

		private void Listen()
		{
			while (!stopped)
			{
				try
				{
					// A new server instance for every connection; the using closes it after the
					// single reply.
					using (pipe = new NamedPipeServerStream(name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances))
					{
						pipe.WaitForConnection();
						var request = new StreamReader(pipe).ReadLine();
						new StreamWriter(pipe) { AutoFlush = true }.WriteLine(Invoke(request));
					}
				}
				catch (Exception ex)
				{
					// 停止时关闭管道引起的异常不记录
					if (!stopped)
					{
						LogUtils.LogError(ex);
					}
				}
			}
		}

		private string Invoke(string request)
		{
			try
			{
				var parts = request.Trim().Split('.');
				RemoteService service = null;
				// The method must be public and take no parameters, because Invoke passes none. A
				// method without [RemoteMethod], such as ToString, is reported as missing.
				var method = parts.Length == 2 && services.TryGetValue(parts[0], out service) ? service.GetType().GetMethod(parts[1]) : null;
				if (method == null || !method.IsDefined(typeof(RemoteMethodAttribute), true))
				{
					return string.Format("error: 方法“{0}”不存在！", request);
				}
				// A void method yields null, which serializes to the text null; a bool true yields
				// true.
				return JsonSerializer.Serialize(method.Invoke(service, null));
			}
			catch (Exception ex)
			{
				// Exceptions thrown by the method arrive wrapped by reflection, so this message is
				// the wrapper's and not the method's own.
				return "error: " + ex.Message;
			}
		}
	}
}
