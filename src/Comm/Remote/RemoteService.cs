/*
 * Base class for the services that RemoteServer looks up by ServiceName, and the attribute that
 * marks which methods it may call.
 */
using System;

namespace PeltaLin.Comm.Remote
{
	/// <summary>
	/// 可被其他进程通过 RemoteServer 调用的服务，只有标记了 [RemoteMethod] 的方法可调用
	/// </summary>
	public abstract class RemoteService
	{
		protected RemoteService(string serviceName)
		{
			ServiceName = serviceName;
		}

		public string ServiceName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RemoteMethodAttribute : Attribute
	{
	}
}
