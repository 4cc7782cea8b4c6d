/*
 * Two abstract bases for table section headers and footers: one on UITableViewHeaderFooterView,
 * which the table recycles, and one on a plain UIView. Both keep the same binding contract.
 * BindSection stores the table, source, category, index and kind, then calls the subclass's
 * abstract BindSection, so the subclass can read those properties while binding. Heights default
 * to the table's SectionHeaderHeight or SectionFooterHeight unless a subclass overrides them.
 */
using CoreGraphics;
using Foundation;
using System;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public abstract class BindableHeaderFooterView
        : UITableViewHeaderFooterView, IBindableHeaderFooterView
    {
        /// <summary>
        /// Handle constructor used by the Xamarin runtime to wrap an existing native view.
        /// </summary>
        protected internal BindableHeaderFooterView(IntPtr handle)
            : base(handle)
        { }

        public UITableView TableView { get; internal set; }
        public UITableViewSource Source { get; internal set; }
        public string Category { get; internal set; }
        public UICollectionElementKindSection Kind { get; internal set; }
        public int Index { get; internal set; }

        /// <summary>
        /// All five properties are assigned before the abstract BindSection runs, and each later
        /// call overwrites every one of them.
        /// </summary>
        public void BindSection(UITableView tableView, UITableViewSource source, string category, int index, UICollectionElementKindSection kind)
        {
            TableView = tableView;
            Source = source;
            Category = category;
            Index = index;
            Kind = kind;

            BindSection();
        }

        protected abstract void BindSection();

        public virtual void OnWillDisplay()
        { }

        protected virtual void UnbindSection()
        { }

        /// <summary>
        /// Sealed so subclasses cannot skip unbinding; they override UnbindSection instead, which
        /// runs before the base reset each time UIKit prepares this view for reuse.
        /// </summary>
        public sealed override void PrepareForReuse()
        {
            UnbindSection();

            base.PrepareForReuse();
        }

        public virtual nfloat CalculateHeightAsHeader(UITableView tableView, string category, nfloat width)
            => tableView.SectionHeaderHeight;

        public virtual nfloat CalculateHeightAsFooter(UITableView tableView, string category, nfloat width)
            => tableView.SectionFooterHeight;

        /// <summary>
        /// Only Header selects the header height; Footer or any other kind value falls through to
        /// the footer calculation.
        /// </summary>
        public nfloat CalculateHeight(UITableView tableView, string category, UICollectionElementKindSection kind, nfloat width)
            => kind == UICollectionElementKindSection.Header
                ? CalculateHeightAsHeader(tableView, category, width)
                : CalculateHeightAsFooter(tableView, category, width);
    }

    /// <summary>
    /// Same contract on a plain UIView, which UIKit does not recycle, so there is no
    /// PrepareForReuse or UnbindSection step here. The parameterless and frame constructors allow
    /// it to be created directly in code.
    /// </summary>
    public abstract class BindableCustomHeaderFooterView
        : UIView, IBindableHeaderFooterView
    {
        protected internal BindableCustomHeaderFooterView(IntPtr handle)
            : base(handle)
        { }

        protected BindableCustomHeaderFooterView()
        { }

        protected BindableCustomHeaderFooterView(CGRect frame)
            : base(frame)
        { }

        public UITableView TableView { get; internal set; }
        public UITableViewSource Source { get; internal set; }
        public string Category { get; internal set; }
        public UICollectionElementKindSection Kind { get; internal set; }
        public int Index { get; internal set; }

        public void BindSection(UITableView tableView, UITableViewSource source, string category, int index, UICollectionElementKindSection kind)
        {
            TableView = tableView;
            Source = source;
            Category = category;
            Index = index;
            Kind = kind;

            BindSection();
        }

        protected abstract void BindSection();

        public virtual void OnWillDisplay()
        { }

        public virtual nfloat CalculateHeightAsHeader(UITableView tableView, string category, nfloat width)
            => tableView.SectionHeaderHeight;

        public virtual nfloat CalculateHeightAsFooter(UITableView tableView, string category, nfloat width)
            => tableView.SectionFooterHeight;

        public nfloat CalculateHeight(UITableView tableView, string category, UICollectionElementKindSection kind, nfloat width)
            => kind == UICollectionElementKindSection.Header
                ? CalculateHeightAsHeader(tableView, category, width)
                : CalculateHeightAsFooter(tableView, category, width);
    }
}
