/*
 * Reads and writes settings by key, with a fallback value and a remark.
 */
namespace PeltaLin.Domain.Repositories
{
	public interface ISystemSettingRepository
	{
		string GetValue(string key, string defaultValue);

		void Set(string key, string value, string remark);
	}
}
