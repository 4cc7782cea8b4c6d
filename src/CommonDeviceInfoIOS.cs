/*
 * Reports the current device's system name, version, model and idiom from UIKit, mapping UIKit's
 * idiom to the app's own enum; the version is parsed once at construction and cached.
 */
using System;

namespace SolmeTix
{
    internal class CommonDeviceInfoIOS : IDeviceInfo
    {
        private System.Version _systemVersion;

        public CommonDeviceInfoIOS()
        {
            // Parsed once, so OSVersion returns the same object for this instance's lifetime.
            _systemVersion = new System.Version(UIKit.UIDevice.CurrentDevice.SystemVersion);
        }

        public string OSName
        {
            get { return UIKit.UIDevice.CurrentDevice.SystemName; }
        }

		public Version OSVersion
        {
            get { return _systemVersion; }
        }

        public string Model
        {
            get { return UIKit.UIDevice.CurrentDevice.Model; }
        }

        public string Manufacturer
        {
            get { return "Apple"; }
        }

        /// <summary>
        /// Phone maps to Phone and Pad to Tablet; any other UIKit idiom yields Unknown.
        /// </summary>
        public UserInterfaceIdiom UserInterfaceIdiom
        {
            get {
                if (UIKit.UIDevice.CurrentDevice.UserInterfaceIdiom == UIKit.UIUserInterfaceIdiom.Phone) {
                    return SolmeTix.UserInterfaceIdiom.Phone;
                }
                if (UIKit.UIDevice.CurrentDevice.UserInterfaceIdiom == UIKit.UIUserInterfaceIdiom.Pad) {
                    return SolmeTix.UserInterfaceIdiom.Tablet;
                }

				return SolmeTix.UserInterfaceIdiom.Unknown;
            }
        }
    }
}
