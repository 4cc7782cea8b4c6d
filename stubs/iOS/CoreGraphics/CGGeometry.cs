// Stand-in for the iOS SDK (CoreGraphics): points, sizes and rectangles.
using System;

namespace CoreGraphics
{
	public struct CGPoint : IEquatable<CGPoint>
	{
		public static readonly CGPoint Empty = default;

		public CGPoint(nfloat x, nfloat y)
		{
			X = x;
			Y = y;
		}

		public nfloat X { get; set; }
		public nfloat Y { get; set; }

		public bool Equals(CGPoint other) => X == other.X && Y == other.Y;
		public override bool Equals(object obj) => obj is CGPoint p && Equals(p);
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public static bool operator ==(CGPoint l, CGPoint r) => l.Equals(r);
		public static bool operator !=(CGPoint l, CGPoint r) => !l.Equals(r);
		public override string ToString() => $"{{X={X}, Y={Y}}}";
	}

	/// <summary>
	/// This stub's CGSize and CGRect keep the default ToString, which prints the type name, while
	/// the platform types print their fields.
	/// </summary>
	public struct CGSize : IEquatable<CGSize>
	{
		public static readonly CGSize Empty = default;

		public CGSize(nfloat width, nfloat height)
		{
			Width = width;
			Height = height;
		}

		public nfloat Width { get; set; }
		public nfloat Height { get; set; }

		public bool Equals(CGSize other) => Width == other.Width && Height == other.Height;
		public override bool Equals(object obj) => obj is CGSize s && Equals(s);
		public override int GetHashCode() => HashCode.Combine(Width, Height);
		public static bool operator ==(CGSize l, CGSize r) => l.Equals(r);
		public static bool operator !=(CGSize l, CGSize r) => !l.Equals(r);
	}

	public struct CGRect : IEquatable<CGRect>
	{
		public static readonly CGRect Empty = default;

		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public CGRect(CGPoint location, CGSize size) : this(location.X, location.Y, size.Width, size.Height)
		{
		}

		public nfloat X { get; set; }
		public nfloat Y { get; set; }
		public nfloat Width { get; set; }
		public nfloat Height { get; set; }

		public nfloat Left => X;
		public nfloat Top => Y;
		public nfloat Right => X + Width;
		public nfloat Bottom => Y + Height;
		public CGPoint Location => new CGPoint(X, Y);
		public CGSize Size => new CGSize(Width, Height);

		public bool Contains(CGRect rect) =>
			rect.X >= X && rect.Y >= Y && rect.Right <= Right && rect.Bottom <= Bottom;

		public bool Contains(CGPoint point) =>
			point.X >= X && point.Y >= Y && point.X < Right && point.Y < Bottom;

		public bool Equals(CGRect other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
		public override bool Equals(object obj) => obj is CGRect r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
		public static bool operator ==(CGRect l, CGRect r) => l.Equals(r);
		public static bool operator !=(CGRect l, CGRect r) => !l.Equals(r);
	}
}
