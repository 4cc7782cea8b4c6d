// Stand-in for the iOS SDK (Foundation): the user defaults store, kept in memory.
using System.Collections.Concurrent;

namespace Foundation
{
	public class NSUserDefaults : NSObject
	{
		readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

		public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();

		public string StringForKey(string key) => _values.TryGetValue(key, out var value) ? value : null;

		/// <summary>A null value removes the key, as setting nil does.</summary>
		public void SetString(string value, string key)
		{
			if (value == null)
				RemoveObject(key);
			else
				_values[key] = value;
		}

		public void RemoveObject(string key) => _values.TryRemove(key, out _);
	}
}
