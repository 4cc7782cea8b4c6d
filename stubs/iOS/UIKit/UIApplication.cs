// Stand-in for the iOS SDK (UIKit): the application, its scenes, the device and the screen.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UIUserInterfaceIdiom : long
	{
		Unspecified = -1,
		Phone = 0,
		Pad = 1,
		TV = 2,
		CarPlay = 3,
		Mac = 5,
	}

	/// <summary>The device; a test may set every value.</summary>
	public class UIDevice : NSObject
	{
		public static UIDevice CurrentDevice { get; } = new UIDevice();

		/// <summary>
		/// These values are fixed defaults here, and tests can set them. The real UIDevice reports
		/// the running system's values and lets none be set.
		/// </summary>
		public string SystemVersion { get; set; } = "17.0";

		public string SystemName { get; set; } = "iOS";

		public string Model { get; set; } = "iPhone";

		public UIUserInterfaceIdiom UserInterfaceIdiom { get; set; } = UIUserInterfaceIdiom.Phone;

		/// <summary>Whether SystemVersion is at least major.minor.</summary>
		public bool CheckSystemVersion(int major, int minor)
		{
			var parts = SystemVersion.Split('.');
			var systemMajor = int.Parse(parts[0]);
			var systemMinor = parts.Length > 1 ? int.Parse(parts[1]) : 0;
			return systemMajor > major || systemMajor == major && systemMinor >= minor;
		}
	}

	public class UIScreen : NSObject
	{
		public static UIScreen MainScreen { get; } = new UIScreen();

		public nfloat Scale { get; set; } = 2;
	}

	public class UIScene : UIResponder
	{
	}

	public class UIWindowScene : UIScene
	{
		public UIWindow[] Windows { get; set; } = Array.Empty<UIWindow>();
	}

	public class UIApplication : UIResponder
	{
		public static UIApplication SharedApplication { get; } = new UIApplication();

		public NSSet<UIScene> ConnectedScenes { get; set; } = new NSSet<UIScene>();
	}

	public class UIOpenUrlContext : NSObject
	{
		public NSUrl Url { get; set; }
	}
}
