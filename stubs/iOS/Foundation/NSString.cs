// Stand-in for the iOS SDK (Foundation): strings, ranges, index paths, errors and dictionaries.
using System;
using System.Collections.Generic;

namespace Foundation
{
	public class NSString : NSObject
	{
		private protected string _value;

		public NSString(string s)
		{
			_value = s ?? throw new ArgumentNullException(nameof(s));
		}

		public nint Length => _value.Length;

		public override string ToString() => _value;

		public override bool Equals(object obj) => obj is NSString other && other._value == _value;

		public override int GetHashCode() => _value.GetHashCode();

		public static implicit operator string(NSString s) => s?._value;

		public static explicit operator NSString(string s) => s == null ? null : new NSString(s);
	}

	public struct NSRange
	{
		public nint Location;
		public nint Length;

		public NSRange(nint start, nint len)
		{
			Location = start;
			Length = len;
		}
	}

	public class NSIndexPath : NSObject
	{
		NSIndexPath(int section, int row)
		{
			Section = section;
			Row = row;
		}

		public int Section { get; }

		public int Row { get; }

		public int Item => Row;

		public static NSIndexPath FromItemSection(nint item, nint section) => new NSIndexPath((int)section, (int)item);

		public static NSIndexPath FromRowSection(nint row, nint section) => new NSIndexPath((int)section, (int)row);

		public nint Compare(NSIndexPath other)
		{
			var bySection = Section.CompareTo(other.Section);
			return bySection != 0 ? bySection : Row.CompareTo(other.Row);
		}

		public override bool Equals(object obj) => obj is NSIndexPath other && other.Section == Section && other.Row == Row;

		public override int GetHashCode() => HashCode.Combine(Section, Row);

		public override string ToString() => $"[{Section}, {Row}]";
	}

	public class NSDictionary : NSObject
	{
		readonly Dictionary<string, NSObject> _values;

		public NSDictionary(Dictionary<string, NSObject> values)
		{
			_values = values;
		}

		public NSObject this[string key] => _values.TryGetValue(key, out var value) ? value : null;
	}

	public class NSError : NSObject
	{
		/// <summary>
		/// This stub takes the description and reason directly and has no domain or code. The real
		/// NSError is built from a domain, a code and userInfo, and reads these texts from them.
		/// </summary>
		public NSError(string localizedDescription, string localizedFailureReason = null, NSDictionary userInfo = null)
		{
			LocalizedDescription = localizedDescription;
			LocalizedFailureReason = localizedFailureReason;
			UserInfo = userInfo ?? new NSDictionary(new Dictionary<string, NSObject>());
		}

		public string LocalizedDescription { get; }

		public string LocalizedFailureReason { get; }

		public NSDictionary UserInfo { get; }

		public override string ToString() => LocalizedDescription;
	}
}
