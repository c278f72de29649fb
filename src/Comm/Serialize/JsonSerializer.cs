/*
 * Thin wrapper over Json.NET with default settings, used for the settings file and for pipe
 * replies.
 */
using Newtonsoft.Json;

namespace PeltaLin.Comm.Serialize
{
	public static class JsonSerializer
	{
		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		public static T Deserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
