/*
 * Contract for creating the view that stands for a given type string.
 */
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public interface IListFrameToStackViewAdapter
    {
        UIView CreateCellForType(string type);
    }
}
