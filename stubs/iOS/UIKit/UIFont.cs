// Stand-in for the iOS SDK (UIKit): fonts, font descriptors and attributed-string keys.
using System;
using Foundation;

namespace UIKit
{
	[Flags]
	public enum UIFontDescriptorSymbolicTraits : uint
	{
		Italic = 1 << 0,
		Bold = 1 << 1,
		MonoSpace = 1 << 10,
	}

	/// <summary>A family and a set of traits. Every family has every face here.</summary>
	public class UIFontDescriptor : NSObject
	{
		public UIFontDescriptor()
		{
		}

		internal UIFontDescriptor(string family, UIFontDescriptorSymbolicTraits traits)
		{
			Family = family;
			SymbolicTraits = traits;
		}

		public string Family { get; }

		public UIFontDescriptorSymbolicTraits SymbolicTraits { get; }

		public UIFontDescriptor CreateWithFamily(string newFamily) => new UIFontDescriptor(newFamily, SymbolicTraits);

		/// <summary>As in UIKit, the given traits replace the descriptor's traits (so Bold then Italic
		/// gives Italic only). Never null here, since every family has every face.</summary>
		public UIFontDescriptor CreateWithTraits(UIFontDescriptorSymbolicTraits symbolicTraits) => new UIFontDescriptor(Family, symbolicTraits);
	}

	public class UIFont : NSObject
	{
		UIFont(UIFontDescriptor descriptor, nfloat size)
		{
			FontDescriptor = descriptor;
			PointSize = size;
		}

		public UIFontDescriptor FontDescriptor { get; }

		public string FamilyName => FontDescriptor.Family;

		public nfloat PointSize { get; }

		public static UIFont FromDescriptor(UIFontDescriptor descriptor, nfloat pointSize) => new UIFont(descriptor, pointSize);

		public static UIFont SystemFontOfSize(nfloat size) => new UIFont(new UIFontDescriptor(".SF UI Text", 0), size);

		public override bool Equals(object obj)
			=> obj is UIFont other && other.FamilyName == FamilyName && other.PointSize == PointSize && other.FontDescriptor.SymbolicTraits == FontDescriptor.SymbolicTraits;

		public override int GetHashCode() => HashCode.Combine(FamilyName, PointSize, FontDescriptor.SymbolicTraits);

		public override string ToString() => $"{FamilyName} {PointSize} {FontDescriptor.SymbolicTraits}";
	}

	public static class UIStringAttributeKey
	{
		public static NSString Font { get; } = new NSString("NSFont");
	}
}
