/*
 * Reports a retina display when the main screen's scale is exactly 2.
 */
namespace System
{
	public static class DeviceInfoExtentionMethods
	{
		public static bool RetinaDisplay(this SolmeTix.DeviceInfo self)
		{
			return UIKit.UIScreen.MainScreen.Scale == 2;
		} 
	}
}
