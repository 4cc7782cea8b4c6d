/*
 * Abstract collection view cell that provides overridable ShouldSelect, ShouldDeselect and
 * ShouldHighlight answers, each true by default. Its three constructors only pass through to
 * UICollectionViewCell.
 */
using UIKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace SolmeTix
{
	public abstract class ManagedCollectionViewCell : UICollectionViewCell
	{
		public ManagedCollectionViewCell()
		{
		}
		
		public ManagedCollectionViewCell(NativeHandle handle) : base(handle)
		{
		}
		
		public ManagedCollectionViewCell(CGRect frame) : base(frame)
		{
		}
		
		protected internal virtual bool ShouldSelect() => true;
		
		protected internal virtual bool ShouldDeselect() => true;
		
		protected internal virtual bool ShouldHighlight() => true;
		
	}
}
