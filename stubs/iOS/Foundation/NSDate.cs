// Stand-in for the iOS SDK (Foundation): dates (seconds since 2001-01-01 UTC) and time zones.
using System;

namespace Foundation
{
	public class NSDate : NSObject
	{
		static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		NSDate(double seconds)
		{
			SecondsSinceReferenceDate = seconds;
		}

		public double SecondsSinceReferenceDate { get; }

		public static NSDate Now => (NSDate)DateTime.UtcNow;

		/// <summary>0001-01-01 00:00:00 +0000 (Julian), as Apple gives it.</summary>
		public static NSDate DistantPast { get; } = new NSDate(-63114076800);

		/// <summary>4001-01-01 00:00:00 +0000.</summary>
		public static NSDate DistantFuture { get; } = new NSDate(63113904000);

		public static NSDate FromTimeIntervalSinceReferenceDate(double secs) => new NSDate(secs);

		/// <summary>Gives a UTC DateTime; throws for dates DateTime cannot hold (such as DistantPast).</summary>
		public static explicit operator DateTime(NSDate d)
			=> ReferenceDate.AddTicks((long)Math.Round(d.SecondsSinceReferenceDate * TimeSpan.TicksPerSecond));

		/// <summary>Local or UTC; an Unspecified kind throws, as in the SDK.</summary>
		public static explicit operator NSDate(DateTime dt)
		{
			if (dt.Kind == DateTimeKind.Unspecified)
				throw new ArgumentException("DateTime.Kind must be DateTimeKind.Local or DateTimeKind.Utc", nameof(dt));
			return new NSDate((dt.ToUniversalTime() - ReferenceDate).Ticks / (double)TimeSpan.TicksPerSecond);
		}

		public override bool Equals(object obj) => obj is NSDate other && other.SecondsSinceReferenceDate == SecondsSinceReferenceDate;

		public override int GetHashCode() => SecondsSinceReferenceDate.GetHashCode();
	}

	public class NSTimeZone : NSObject
	{
		public NSTimeZone(string name)
		{
			Name = name;
		}

		public string Name { get; }

		/// <summary>The device's zone; settable as in the real API.</summary>
		public static NSTimeZone DefaultTimeZone { get; set; } = new NSTimeZone(TimeZoneInfo.Local.Id);

		public override string ToString() => Name;
	}
}
