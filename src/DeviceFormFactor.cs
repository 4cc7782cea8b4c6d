/*
 * Declares two enums: one for whether the screen has a frame, one naming device models.
 */
using UIKit;

namespace SolmeTix
{
    public enum DeviceFormFactor
    {
        Frameless,
        WithFrame,
    }

    public enum DeviceModel
    {
        iPhone5,
        iPhone6,
        iPhone6Plus,
        iPhoneX,
        iPhoneXSMax,
        iPhoneXR,
        Unknown
    }
}
