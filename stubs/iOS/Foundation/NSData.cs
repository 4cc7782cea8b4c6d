// Stand-in for the iOS SDK (Foundation): byte buffers and string encodings.
using System;
using System.Text;

namespace Foundation
{
	public enum NSStringEncoding : ulong
	{
		UTF8 = 4,
		Unicode = 10,
	}

	public class NSData : NSObject
	{
		readonly byte[] _bytes;

		NSData(byte[] bytes)
		{
			_bytes = bytes;
		}

		public nuint Length => (nuint)_bytes.Length;

		public static NSData FromArray(byte[] buffer) => new NSData((byte[])buffer.Clone());

		/// <summary>Unicode gives a byte order mark and UTF-16 little endian, as Apple's
		/// NSUnicodeStringEncoding does on a device.</summary>
		public static NSData FromString(string s, NSStringEncoding encoding)
		{
			if (encoding == NSStringEncoding.Unicode)
				return new NSData([.. Encoding.Unicode.GetPreamble(), .. Encoding.Unicode.GetBytes(s)]);
			return new NSData(Encoding.UTF8.GetBytes(s));
		}

		public byte[] ToArray() => (byte[])_bytes.Clone();
	}
}
