/*
 * Base for table cells bound to a view model of type T. The untyped IBindableCell calls cast to T
 * and forward to the abstract typed members, and IUnbindable.Unbind forwards to UnbindItem. The
 * interface Update stores the position flags before the virtual Update hook runs, so the hook can
 * read them. On reuse the cell unbinds itself through FrameBinder.
 */
using CoreGraphics;
using SolmeTix.Presentation;
using System;
using UIKit;
using Foundation;

namespace SolmeTix.Presentation.Bindings
{
    public abstract class BindableTableViewCell<T> : UITableViewCell, IBindableCell, IUnbindable
          where T : class
    {
        #region properties

        protected ItemPositionEnum Position { get; private set; }
        protected bool FirstInTable { get; private set; }
        protected bool LastInTable { get; private set; }

        #endregion properties

        protected abstract nfloat CalculateHeight(T viewModel, nfloat nwidth);
        public abstract void BindItem(T viewModel);

        protected virtual void Update() { }
        public virtual void UnbindItem() { }

        #region IBindableCell members

        void IBindableCell.Update(ItemPositionEnum sectionPosition, ItemPositionEnum tablePosition)
        {
            this.Position = sectionPosition;
            // The section position is kept as given, but the table position is reduced to two
            // flags: Last sets only LastInTable, First only FirstInTable, FirstAndLast both, None
            // neither.
            this.FirstInTable = tablePosition == ItemPositionEnum.FirstAndLast || tablePosition == ItemPositionEnum.First;
            this.LastInTable = tablePosition == ItemPositionEnum.FirstAndLast || tablePosition == ItemPositionEnum.Last;
            Update();
        }

        void IBindableCell.BindItem(object viewModel)
        {
            // A model of another type throws InvalidCastException here; null passes through the
            // cast.
            BindItem((T)viewModel);
        }

        nfloat IBindableCell.CalculateHeight(object viewModel, nfloat width)
        {
            return CalculateHeight((T)viewModel, width);
        }

        #endregion IBindableCell members

        #region constructors

        public BindableTableViewCell() { }
        public BindableTableViewCell(CGRect frame) : base(frame) { }
        public BindableTableViewCell(IntPtr handle) : base(handle) { }
        public BindableTableViewCell(UITableViewCellStyle style, NSString reuseIdentifier) : base(style, reuseIdentifier) { }
        public BindableTableViewCell(UITableViewCellStyle style, string reuseIdentifier) : base(style, reuseIdentifier) { }
        public BindableTableViewCell(NSCoder coder) : base(coder) { }
        protected BindableTableViewCell(NSObjectFlag t) : base(t) { }

        void IUnbindable.Unbind()
        {
            UnbindItem();
        }

        #endregion constructors

        public override void PrepareForReuse()
        {
            // Unbinding runs before UIKit's own reuse reset.
            FrameBinder.Unbind(this);
            base.PrepareForReuse();
        }
    }
}
