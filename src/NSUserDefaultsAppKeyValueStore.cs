using Foundation;

namespace SolmeTix
{
	/// <summary>
	/// Keeps the app's values in the standard user defaults.
	/// </summary>
	internal class NSUserDefaultsAppKeyValueStore : IAppKeyValueStore
	{
		public string GetValue(string key)
		{
			return NSUserDefaults.StandardUserDefaults.StringForKey(key);
		}

		public void SetValue(string key, string value)
		{
			if (value == null)
				NSUserDefaults.StandardUserDefaults.RemoveObject(key);
			else
				NSUserDefaults.StandardUserDefaults.SetString(value, key);
		}
	}
}
