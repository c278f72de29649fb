/*
 * Calls, in process, a public instance method of a registered provider chosen by a
 * controller/method path, and binds the same JSON body to every parameter. A provider matches when
 * its type name equals the first segment plus Controller, ignoring case, so RegisterProvider must
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;

namespace PeltaLin.Comm.Http
{
	/// <summary>
	/// 本地接口：按“控制器/方法”把请求交给注册的控制器（类名去掉 Controller）的公共方法
	/// </summary>
	public class HttpServer
	{
		private readonly List<object> providers = new List<object>();

		public void RegisterProvider(object provider)
		{
			providers.Add(provider);
		}

		/// <summary>
		/// 不经网络直接处理请求，json 绑定到方法的参数，返回方法的结果
		/// </summary>
		public object MockRequest(string path, string json, HttpMethodType method)
		{
			var parts = path.Trim('/').Split('/');
			// Example: "/device/getDeviceInfo/" trims and splits to ["device", "getDeviceInfo"]
			// and matches DeviceController; any other number of segments finds no provider.
			var provider = parts.Length != 2 ? null : providers.FirstOrDefault(p => string.Equals(p.GetType().Name, parts[0] + "Controller", StringComparison.OrdinalIgnoreCase));
			// DeclaredOnly leaves out inherited members such as ToString, so those paths are
			// reported as missing.
			var action = provider == null ? null : provider.GetType().GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase);
			if (action == null)
			{
				throw new ArgumentOutOfRangeException(nameof(path), string.Format("接口“{0}”不存在！", path));
			}

			var args = action.GetParameters().Select(p => JsonConvert.DeserializeObject(json, p.ParameterType)).ToArray();
			try
			{
				return action.Invoke(provider, args);
			}
			catch (TargetInvocationException ex)
			{
				// Rethrows the method's own exception with its original stack instead of the
				// reflection wrapper.
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}
	}
}
