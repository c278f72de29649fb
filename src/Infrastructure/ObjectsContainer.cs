/*
 * Process-wide registry that holds one object for each registered type.
 */
using System;
using System.Collections.Concurrent;

namespace PeltaLin.Infrastructure
{
	/// <summary>
	/// 按类型注册和取得对象
	/// </summary>
	public static class ObjectsContainer
	{
		private static readonly ConcurrentDictionary<Type, object> objects = new ConcurrentDictionary<Type, object>();

		public static void Register<T>(T obj)
		{
			// Registering the same T again replaces the earlier object.
			objects[typeof(T)] = obj;
		}

		/// <param name="createNew">true：新建一个与注册对象同类型的对象；false：返回注册的对象</param>
		public static T GetObject<T>(bool createNew)
		{
			// Throws KeyNotFoundException if T was never registered.
			var obj = objects[typeof(T)];
			// createNew builds a new instance of the registered object's runtime type through its
			// parameterless constructor; T itself may be an interface.
			return (T)(createNew ? Activator.CreateInstance(obj.GetType()) : obj);
		}
	}
}
