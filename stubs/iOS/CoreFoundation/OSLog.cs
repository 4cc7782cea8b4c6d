// Stand-in for the iOS SDK (CoreFoundation): the unified log, which records what it is given.
using System.Collections.Generic;

namespace CoreFoundation
{
	public enum OSLogLevel : byte
	{
		Default = 0,
		Info = 1,
		Debug = 2,
		Error = 0x10,
		Fault = 0x11,
	}

	public class OSLog
	{
		readonly List<(OSLogLevel Level, string Message)> _entries = new List<(OSLogLevel Level, string Message)>();

		public static OSLog Default { get; } = new OSLog();

		/// <summary>Stand-in only: what was logged, oldest first (a snapshot).</summary>
		public IReadOnlyList<(OSLogLevel Level, string Message)> Entries
		{
			get
			{
				lock (_entries)
					return _entries.ToArray();
			}
		}

		public void Log(string message) => Log(OSLogLevel.Default, message);

		public void Log(OSLogLevel level, string message)
		{
			lock (_entries)
				_entries.Add((level, message));
		}
	}
}
