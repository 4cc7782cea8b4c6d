/*
 * A typed base class for collection view cells. Its explicit IBindableCell members cast the
 * untyped view model to T and pass it to the abstract typed members. Update first records where
 * the cell sits in its section and in the whole collection, then calls the virtual Update hook. On
 * reuse, FrameBinder.Unbind(this) runs before the base PrepareForReuse. IUnbindable.Unbind clears
 * Highlighted and then calls UnbindItem.
 */
using System;
using CoreGraphics;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public abstract class BindableCollectionViewCell<T> : ManagedCollectionViewCell, IBindableCell, IUnbindable where T : class
    {
        protected ItemPositionEnum Position { get; private set; }
        protected bool FirstInCollection { get; private set; }
        protected bool LastInCollection { get; private set; }

        public BindableCollectionViewCell ()
        { }

        public BindableCollectionViewCell (CGRect frame) : base (frame)
        { }

        public BindableCollectionViewCell (IntPtr handle) : base (handle)
        { }

        protected abstract void InitializeControls ();
        protected virtual void Update () { }
        protected abstract nfloat CalculateHeight (T viewModel, nfloat width);
        public abstract void BindItem (T viewModel);

        public virtual void UnbindItem () { }

        #region IBindableCell Implementation

        void IBindableCell.Update (ItemPositionEnum sectionPosition, ItemPositionEnum collectionPosition)
        {
            Position = sectionPosition;
            // Alone counts as both first and last, so a one-item collection sets both flags to
            // true.
            FirstInCollection = collectionPosition == ItemPositionEnum.First || collectionPosition == ItemPositionEnum.Alone;
            LastInCollection = collectionPosition == ItemPositionEnum.Last || collectionPosition == ItemPositionEnum.Alone;

            Update ();
        }

        /// <summary>
        /// The cast throws InvalidCastException when the view model is not a T.
        /// </summary>
        nfloat IBindableCell.CalculateHeight (object viewModel, nfloat width) =>
            CalculateHeight ((T)viewModel, width);

        void IBindableCell.BindItem (object viewModel) => BindItem ((T)viewModel);

        void IUnbindable.Unbind () {
            // Resets the highlight before the subclass's UnbindItem hook runs.
            Highlighted = false;
            UnbindItem();
        }
        #endregion

        public override void PrepareForReuse ()
        {
            FrameBinder.Unbind (this);

            base.PrepareForReuse ();
        }

    }
}
