/*
 * Base collection cell whose overridable hooks let it veto selection, deselection and highlighting
 * when asked by UICollectionViewSourceAdapter. Each hook allows the action unless a subclass
 * overrides it.
 */
using System;
using CoreGraphics;
using SolmeTix;
using Foundation;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public abstract class ManagedCollectionViewCell : UICollectionViewCell
    {
        public ManagedCollectionViewCell() { }
        public ManagedCollectionViewCell(CGRect frame) : base(frame) { }
        public ManagedCollectionViewCell(IntPtr handle) : base(handle) { }

        protected internal virtual bool ShouldSelect() { return true; }
        protected internal virtual bool ShouldDeselect() { return true; }
        protected internal virtual bool ShouldHighlight() { return true; }
    }
}
