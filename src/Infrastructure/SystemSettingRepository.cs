/*
 * Keeps settings as a JSON dictionary from key to value and remark, in settings.json under the
 * per-user application data folder. Every call reads the file again, and Set rewrites the whole
 * dictionary, so no state is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PeltaLin.Comm.Serialize;
using PeltaLin.Domain.Repositories;

namespace PeltaLin.Infrastructure
{
	/// <summary>
	/// 系统设置保存在应用数据目录下的 settings.json
	/// </summary>
	public class SystemSettingRepository : ISystemSettingRepository
	{
		private class SystemSetting
		{
			public string Value { get; set; }

			public string Remark { get; set; }
		}

		private readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PeltaLin", "settings.json");

		private Dictionary<string, SystemSetting> Load()
		{
			// A missing file counts as empty; invalid JSON in the file makes Json.NET throw here,
			// for both GetValue and Set.
			return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, SystemSetting>>(File.ReadAllText(path)) : new Dictionary<string, SystemSetting>();
		}

		public string GetValue(string key, string defaultValue)
		{
			SystemSetting setting;
			// The default is returned only when the key is absent; a stored null value comes back
			// as null.
			return Load().TryGetValue(key, out setting) ? setting.Value : defaultValue;
		}

		public void Set(string key, string value, string remark)
		{
			var settings = Load();
			settings[key] = new SystemSetting { Value = value, Remark = remark };
			// Creates the folder in case it does not exist yet or was deleted, as the tests do
			// between runs.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(settings));
		}
	}
}
