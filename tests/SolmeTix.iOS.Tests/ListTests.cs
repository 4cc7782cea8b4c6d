/*
 * Checks how BindFrame connects a ListFrame to a UITableView, a UICollectionView or a UIStackView.
 * It covers grouping items into sections by ItemCategory, choosing cell types by ItemType, telling
 * cells their position, two-way selection, clicks, paging, and the scroll managers taken from the
 * frame. Row, Header and Tile record what the bindings hand them and have fixed heights: 20 per
 * row, 30 and 10 for a header and a footer, and 50 per tile. These heights let content sizes and
 * offsets be worked out by hand. Factory acts both as the registered IViewFactory and as a frame's
 * stack adapter, logging what each stack cell was made for.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CoreGraphics;
using Foundation;
using SolmeTix.Presentation.Bindings;
using SolmeTix.Presentation.Bindings.List;
using SolmeTix.Presentation.Frames;
using SolmeTix.Presentation.Frames.Extentions;
using UIKit;
using static SolmeTix.ItemPositionEnum;

namespace SolmeTix.iOS.Tests
{
	public class ListTests
	{
		/// <summary>
		/// A new instance per test, so the app is started before each one.
		/// </summary>
		public ListTests() => App.Start();

		public class Item
		{
			/// <summary>
			/// Type defaults to "Item", the reuse identifier Table and Collection register, so
			/// items use Row or Tile unless changed.
			/// </summary>
			public string Name, Category, Type = "Item";
		}

		class Row : BindableTableViewCell<Item>
		{
			public Item Item;
			/// <summary>
			/// Expose the protected position values the binding sets, so tests can assert on them.
			/// </summary>
			public ItemPositionEnum At => Position;
			public bool First => FirstInTable;
			public bool Last => LastInTable;

			protected override nfloat CalculateHeight(Item item, nfloat width) => 20;

			public override void BindItem(Item item) => Item = item;
		}

		/// <summary>
		/// Registered under categories "A" and "B". Shown counts OnWillDisplay calls, while
		/// Category, Index and Kind come from the base class. The IntPtr constructor is the one
		/// UIKit uses when it dequeues a registered class.
		/// </summary>
		class Header : BindableHeaderFooterView
		{
			public int Shown;

			public Header(IntPtr handle) : base(handle)
			{
			}

			protected override void BindSection()
			{
			}

			public override void OnWillDisplay() => Shown++;

			public override nfloat CalculateHeightAsHeader(UITableView table, string category, nfloat width) => 30;

			public override nfloat CalculateHeightAsFooter(UITableView table, string category, nfloat width) => 10;
		}

		class Tile : BindableCollectionViewCell<Item>
		{
			public Item Item;
			/// <summary>
			/// Each flag is what the matching Should override returns, so a test can make one cell
			/// refuse selection, deselection or highlighting.
			/// </summary>
			public bool Selectable = true, Deselectable = true, Highlightable = true;
			public ItemPositionEnum At => Position;
			public bool First => FirstInCollection;
			public bool Last => LastInCollection;

			protected override void InitializeControls()
			{
			}

			protected override nfloat CalculateHeight(Item item, nfloat width) => 50;

			public override void BindItem(Item item) => Item = item;

			protected internal override bool ShouldSelect() => Selectable;

			protected internal override bool ShouldDeselect() => Deselectable;

			protected internal override bool ShouldHighlight() => Highlightable;
		}

		/// <summary>A stack cell; the string item shows as its text.</summary>
		class StackCell : UILabel, SolmeTix.IBindableCell
		{
			/// <summary>
			/// Section and table positions from the last Update call.
			/// </summary>
			public (ItemPositionEnum, ItemPositionEnum) At;
			public int Unbinds;

			public nfloat CalculateHeight(object item, nfloat width) => 0;

			public void Update(ItemPositionEnum section, ItemPositionEnum table) => At = (section, table);

			public void BindItem(object item)
			{
			}

			/// <summary>
			/// Counts calls, so a test can see that each cell was unbound exactly once.
			/// </summary>
			public void Unbind() => Unbinds++;
		}

		/// <summary>The app's view factory, or the frame's stack adapter.</summary>
		class Factory : IViewFactory, IListFrameToStackViewAdapter
		{
			/// <summary>
			/// Records each request as type/role. CreateCellForType routes through CreateView with
			/// the role "adapter", which tells adapter-made cells from factory-made ones with the
			/// role "cell".
			/// </summary>
			public readonly List<string> Asked = new List<string>();

			public object CreateView(string type, string role)
			{
				Asked.Add(type + "/" + role);
				return new StackCell();
			}

			public UIView CreateCellForType(string type) => (UIView)CreateView(type, "adapter");
		}

		class Pages : IVirtuallyScrollable
		{
			public int Requests;

			/// <summary>
			/// Enabled gates paging. Loaded raises NextPageLoaded with true, after which the
			/// binding may ask for a page again.
			/// </summary>
			public bool Enabled { get; set; } = true;

			public event Action<bool> NextPageLoaded;

			public void RequestNextPage() => Requests++;

			public void Loaded() => NextPageLoaded?.Invoke(true);
		}

		/// <summary>An app's list frame whose data source is null.</summary>
		class LooseList : ListFrame<Item>, IDataSourceProvider
		{
			/// <summary>
			/// Returning null leaves the binding with no items, whatever DataSource is set to.
			/// </summary>
			System.Collections.IEnumerable IDataSourceProvider.DataSource => null;
		}

		class CustomSource : UITableViewSource, ITableViewSourceProvider
		{
			/// <summary>
			/// Returns itself for any frame and view, so the table's Source is this object.
			/// </summary>
			public UITableViewSource CreateSource(IListFrame frame, UITableView view) => this;
		}

		/// <summary>
		/// Item i gets Name i and the given category, so names record the original order. Items(new
		/// string[10]) makes ten items with no category.
		/// </summary>
		static List<Item> Items(params string[] categories) =>
			categories.Select((category, i) => new Item { Name = i.ToString(), Category = category }).ToList();

		static string Names(IEnumerable<object> items) => string.Join(",", items.Cast<Item>().Select(x => x.Name));

		/// <summary>
		/// Takes the section first, the reverse of FromRowSection.
		/// </summary>
		static NSIndexPath P(int section, int row) => NSIndexPath.FromRowSection(row, section);

		/// <summary>A table with the test's cells and section views; rows all show when height is 0.</summary>
		static UITableView Table(float height = 0)
		{
			var table = new UITableView(new CGRect(0, 0, 320, height));
			table.RegisterClassForCellReuse(typeof(Row), "Item");
			table.RegisterClassForCellReuse(typeof(Row), "Other");
			table.RegisterClassForHeaderFooterViewReuse(typeof(Header), "A");
			table.RegisterClassForHeaderFooterViewReuse(typeof(Header), "B");
			return table;
		}

		/// <summary>
		/// The cast throws if a visible cell is not a Row.
		/// </summary>
		static Row[] Rows(UITableView table) => table.VisibleCells.Cast<Row>().ToArray();

		static UICollectionView Collection(float height = 0)
		{
			var view = new UICollectionView(new CGRect(0, 0, 320, height));
			view.RegisterClassForCell(typeof(Tile), "Item");
			return view;
		}

		static string Tiles(UICollectionView view) => Names(view.VisibleCells.Cast<Tile>().Select(x => x.Item));

		static StackCell[] Cells(UIStackView stack) => stack.ArrangedSubviews.Cast<StackCell>().ToArray();

		[Fact]
		public void A_table_shows_the_items_as_rows_in_sections_by_category_with_section_views()
		{
			// Section A holds items 0, 2 and 3 and section B holds item 1, so the rows read
			// 0,2,3,1. Item 1 uses the "Other" identifier.
			var items = Items("A", "B", "A", "A");
			items[1].Type = "Other";
			var frame = new ListFrame<Item>(items) { ItemCategory = x => x.Category, ItemType = x => x.Type };
			var table = Table();

			table.BindFrame(frame);

			var rows = Rows(table);
			Assert.Equal("0,2,3,1", Names(rows.Select(x => x.Item)));
			Assert.Equal(new[] { "Item", "Item", "Item", "Other" }, rows.Select(x => (string)x.ReuseIdentifier));
			// At is the position within the section, so B's single row is FirstAndLast. First and
			// Last refer to the whole table.
			Assert.Equal(new[] { First, Middle, Last, FirstAndLast }, rows.Select(x => x.At));
			Assert.Equal(new[] { true, false, false, false }, rows.Select(x => x.First));
			Assert.Equal(new[] { false, false, false, true }, rows.Select(x => x.Last));
			var header = (Header)table.GetHeaderView(1);
			var footer = (Header)table.GetFooterView(0);
			Assert.Equal(("B", 1, UICollectionElementKindSection.Header, 1), (header.Category, header.Index, header.Kind, header.Shown));
			Assert.Equal(("A", 0, UICollectionElementKindSection.Footer), (footer.Category, footer.Index, footer.Kind));
			// Two sections, each with a 30 header and a 10 footer, plus four rows of 20:
			// 2*(30+10)+4*20 = 160.
			Assert.Equal(2 * (30 + 10) + 4 * 20, (double)table.ContentSize.Height);
		}

		[Fact]
		public void A_table_follows_added_items_and_a_new_data_source_and_hides_separators_while_empty()
		{
			var items = new ObservableCollection<Item>();
			var frame = new ListFrame<Item>(items);
			var table = Table();
			var separator = table.SeparatorColor;
			table.BindFrame(frame);
			// While the list is empty, separators are made clear. The first item brings back the
			// original colour.
			Assert.Same(UIColor.Clear, table.SeparatorColor);

			// One row in one section without category: a plain list, its row first and last.
			items.Add(new Item { Name = "a" });
			var row = Rows(table).Single();
			Assert.Same(separator, table.SeparatorColor);
			Assert.Equal((items[0], FirstAndLast, true, true), (row.Item, row.At, row.First, row.Last));
			// Items without a category form a plain list with no header view.
			Assert.Null(table.GetHeaderView(0));
			Assert.Equal(20, (double)table.ContentSize.Height);

			// A new DataSource replaces all rows.
			frame.DataSource = Items(null, null);
			Assert.Equal("0,1", Names(Rows(table).Select(x => x.Item)));
		}

		[Fact]
		public void Selected_indexes_and_selected_rows_follow_each_other()
		{
			// Items 0 and 2 are rows 0 and 1 of section 0, item 1 is section 1.
			var frame = new ListFrame<Item>(Items("A", "B", "A")) { ItemCategory = x => x.Category };
			var table = Table();
			table.BindFrame(frame);
			((UITableViewSourceAdapter)table.Source).SelectionEnabled = true;

			// Index 2 is row 1 of section 0.
			frame.SelectedItemsIndexes = new[] { 2 };
			Assert.Equal(P(0, 1), table.IndexPathForSelectedRow);
			table.SimulateRowTap(P(1, 0));
			Assert.Equal(new[] { 1 }, frame.SelectedItemsIndexes);
			Assert.Equal(new[] { P(1, 0) }, table.IndexPathsForSelectedRows);
			// Index 3 has no item, so it is dropped and the selection ends empty. UIKit reports no
			// selected rows as null.
			frame.SelectedItemsIndexes = new[] { 3 };
			Assert.Empty(frame.SelectedItemsIndexes);
			Assert.Null(table.IndexPathsForSelectedRows);

			// From no selected row (UIKit's null), and an index with no row is passed over.
			table.AllowsMultipleSelection = true;
			// Index 7 is passed over, so only row (0,0) is selected.
			frame.SelectedItemsIndexes = new[] { 0, 7 };
			Assert.Equal(new[] { P(0, 0) }, table.IndexPathsForSelectedRows);
			frame.SelectedItemsIndexes = new[] { 0, 2 };
			Assert.Equal(new[] { P(0, 0), P(0, 1) }, table.IndexPathsForSelectedRows);
			table.SimulateRowTap(P(1, 0));
			// A tap appends its index to the list in tap order, and a tap on a selected row
			// removes it.
			Assert.Equal(new[] { 0, 2, 1 }, frame.SelectedItemsIndexes);
			table.SimulateRowTap(P(0, 0));
			Assert.Equal(new[] { 2, 1 }, frame.SelectedItemsIndexes);
			Assert.Equal(new[] { P(0, 1), P(1, 0) }, table.IndexPathsForSelectedRows);
			frame.SelectedItemsIndexes = new int[0];
			Assert.Null(table.IndexPathsForSelectedRows);
		}

		[Fact]
		public void A_row_tap_reports_the_click_and_keeps_the_selection_only_when_enabled()
		{
			var frame = new ListFrame<Item>(Items(null, null, null));
			var clicks = new List<string>();
			// Records the selection as it is at the moment of the click.
			frame.ItemClicked += x => clicks.Add(x.Name + ":" + string.Join(",", frame.SelectedItemsIndexes));
			var table = Table();
			table.BindFrame(frame);

			// The adapter's selection is off by default: the item is selected only during the click.
			table.SimulateRowTap(P(0, 1));
			Assert.Empty(frame.SelectedItemsIndexes);
			Assert.Null(table.IndexPathForSelectedRow);

			((UITableViewSourceAdapter)table.Source).SelectionEnabled = true;
			table.SimulateRowTap(P(0, 2));
			Assert.Equal(new[] { 2 }, frame.SelectedItemsIndexes);
			Assert.Equal(P(0, 2), table.IndexPathForSelectedRow);

			// Only a detail disclosure button reports a click; it also drops the selection.
			table.SimulateAccessoryTap(P(0, 0));
			table.CellAt(P(0, 2)).Accessory = UITableViewCellAccessory.DetailDisclosureButton;
			table.SimulateAccessoryTap(P(0, 2));
			// The third entry comes from the accessory tap and still shows index 2 selected during
			// the click. The selection is dropped only afterwards.
			Assert.Equal(new[] { "1:1", "2:2", "2:2" }, clicks);
			Assert.Empty(frame.SelectedItemsIndexes);
			Assert.Null(table.IndexPathForSelectedRow);
		}

		[Fact]
		public void With_table_selection_off_the_cell_recognisers_report_taps_and_long_presses()
		{
			var frame = new ListFrame<Item>(Items(null, null));
			var seen = new List<string>();
			frame.ItemClicked += x => seen.Add("click " + x.Name);
			frame.ItemLongClicked += x => seen.Add("long " + x.Name);
			var table = Table();
			// With selection off, the binding puts tap and long-press recognizers on each cell,
			// and each reports its own row's item.
			table.AllowsSelection = false;
			table.BindFrame(frame);

			var recognizers = table.CellAt(P(0, 1)).GestureRecognizers;
			recognizers.OfType<UITapGestureRecognizer>().Single().SimulateRecognition();
			recognizers.OfType<UILongPressGestureRecognizer>().Single().SimulateRecognition();

			Assert.Equal(new[] { "click 1", "long 1" }, seen);
		}

		[Fact]
		public void Scrolling_to_the_end_asks_for_the_next_page_once_until_it_is_loaded()
		{
			// Ten rows of 20 in a table 100 high: the end is at offset 100.
			var frame = new ListFrame<Item>(Items(new string[10]));
			var pages = new Pages();
			frame.ExtendBy<IVirtuallyScrollable>(pages);
			var table = Table(100);
			table.BindFrame(frame);
			// Moving from 90 to 100 reaches the end, which triggers a request.
			void ScrollToEnd()
			{
				table.SimulateScroll(new CGPoint(0, 90));
				table.SimulateScroll(new CGPoint(0, 100));
			}

			ScrollToEnd();
			// A second scroll to the end before Loaded does not ask again.
			ScrollToEnd();
			Assert.Equal(1, pages.Requests);
			pages.Loaded();
			ScrollToEnd();
			Assert.Equal(2, pages.Requests);
			pages.Loaded();
			// With paging disabled, nothing is asked even after a load.
			pages.Enabled = false;
			ScrollToEnd();
			Assert.Equal(2, pages.Requests);
		}

		[Fact]
		public void The_table_scroll_manager_scrolls_to_items_and_tells_what_is_visible()
		{
			var items = Items(new string[10]);
			var frame = new ListFrame<Item>(items);
			var table = Table(100);
			table.BindFrame(frame);
			var scroll = frame.As<Presentation.Managers.IScrollManager>();
			Assert.True(scroll.IsScrolledToStart());
			Assert.False(scroll.IsScrolledToEnd());
			Assert.False(scroll.IsItemVisible(items[7]));

			scroll.ScrollToItem(items[7], false);
			// An item not in the list is ignored and leaves the offset that items[7] set.
			scroll.ScrollToItem(new Item(), false);

			// Item 7 ends at the bottom: five rows of 20 fit in 100, showing items 3 to 7.
			Assert.Equal("3,4,5,6,7", Names(scroll.GetVisibleItems()));
			Assert.True(scroll.IsItemVisible(items[7]));
			Assert.False(scroll.IsScrolledToStart());
			scroll.ScrollToItem(0, false);
			Assert.True(scroll.IsScrolledToStart());

			// Ten rows of 20 in a table 100 high: the end is at offset 100.
			table.SimulateScroll(new CGPoint(0, 90));
			Assert.False(scroll.IsScrolledToEnd());
			table.SimulateScroll(new CGPoint(0, 100));
			Assert.True(scroll.IsScrolledToEnd());
		}

		[Fact]
		public void A_table_takes_a_custom_source_from_the_frame()
		{
			var items = new ObservableCollection<Item>(Items(new string[1]));
			var frame = new ListFrame<Item>(items);
			var source = new CustomSource();
			frame.ExtendBy<ITableViewSourceProvider>(source);
			var table = Table();

			table.BindFrame(frame);
			items.Add(new Item());
			frame.SelectedItemsIndexes = new[] { 0 };

			// The binding keeps the frame's source. With it, the scroll manager finds no visible
			// items, and the last call only checks that scrolling does not throw.
			Assert.Same(source, table.Source);
			var scroll = frame.As<Presentation.Managers.IScrollManager>();
			Assert.Empty(scroll.GetVisibleItems());
			Assert.False(scroll.IsItemVisible(items[0]));
			scroll.ScrollToItem(0, false);
		}

		[Fact]
		public void A_collection_shows_items_in_sections_and_follows_its_items()
		{
			var items = new ObservableCollection<Item>();
			var frame = new ListFrame<Item>(items) { ItemCategory = x => x.Category };
			var view = Collection();
			view.BindFrame(frame);
			// At first the collection's only subview is the empty-state view, shown while there
			// are no items.
			var empty = view.Subviews.Single();
			Assert.False(empty.Hidden);

			foreach (var item in Items("A", "B", "A"))
				items.Add(item);
			Assert.True(empty.Hidden);
			// Section A shows items 0 and 2, then section B shows item 1.
			Assert.Equal("0,2,1", Tiles(view));

			frame.DataSource = Items(null, null);
			Assert.Equal("0,1", Tiles(view));

			// Cells learn their place in their section and in the whole collection.
			frame.DataSource = Items("A", "A", "A", "B", "B");
			var tiles = view.VisibleCells.Cast<Tile>().ToArray();
			// At is per section and First and Last are per collection. The three A tiles are
			// First, Middle and Last, and the two B tiles are First and Last.
			Assert.Equal(new[] { First, Middle, Last, First, Last }, tiles.Select(x => x.At));
			Assert.Equal(new[] { true, false, false, false, false }, tiles.Select(x => x.First));
			Assert.Equal(new[] { false, false, false, false, true }, tiles.Select(x => x.Last));
			// A null data source counts as empty and shows the empty view again.
			frame.DataSource = null;
			Assert.False(empty.Hidden);

			// An app's frame may have no data source at all: the collection shows nothing.
			var loose = new LooseList();
			view.BindFrame(loose);
			loose.DataSource = Items("A");
			Assert.Empty(view.VisibleCells);
		}

		[Fact]
		public void Collection_selection_follows_taps_and_asks_the_cells()
		{
			// Items 0, 2, 3 are section 0 and show; item 1 (section 1) is off screen.
			var frame = new ListFrame<Item>(Items("A", "B", "A", "A")) { ItemCategory = x => x.Category };
			var clicks = new List<string>();
			frame.ItemClicked += x => clicks.Add(x.Name);
			var view = Collection(150);
			view.AllowsMultipleSelection = true;
			view.BindFrame(frame);

			view.SimulateItemTap(P(0, 1));
			view.SimulateItemTap(P(0, 0));
			// Row 1 of section 0 is item 2 and row 0 is item 0, added in tap order. Tapping row 1
			// again deselects item 2.
			Assert.Equal(new[] { 2, 0 }, frame.SelectedItemsIndexes);
			view.SimulateItemTap(P(0, 1));
			Assert.Equal(new[] { 0 }, frame.SelectedItemsIndexes);

			((Tile)view.CellForItem(P(0, 0))).Deselectable = false;
			((Tile)view.CellForItem(P(0, 1))).Selectable = false;
			((Tile)view.CellForItem(P(0, 2))).Highlightable = false;
			// Item 0's cell refuses deselection, item 2's refuses selection, item 3's refuses
			// highlighting, and (1,0) is off screen. None of these taps changes the selection or
			// reports a click.
			foreach (var path in new[] { P(0, 0), P(0, 1), P(0, 2), P(1, 0) })
				view.SimulateItemTap(path);

			Assert.Equal(new[] { 0 }, frame.SelectedItemsIndexes);
			Assert.Equal(new[] { P(0, 0) }, view.GetIndexPathsForSelectedItems());
			Assert.Equal(new[] { "2", "0" }, clicks);
		}

		[Fact]
		public void The_collection_scroll_manager_scrolls_to_items_and_offsets()
		{
			// Six items of 50 in a view 100 high.
			var items = Items(new string[6]);
			var frame = new ListFrame<Item>(items);
			var view = Collection(100);
			view.BindFrame(frame);
			var scroll = frame.As<IScrollManager>();
			Assert.True(scroll.IsScrolledToStart());

			scroll.ScrollToItem(items[4], ScrollPosition.Start, false);
			// Item 4 at the start of its 50-high slot lies at offset 4*50 = 200.
			Assert.Equal(200, scroll.ScrollOffset);
			Assert.Equal("4,5", Names(scroll.GetVisibleItems()));
			Assert.True(scroll.IsItemVisible(items[5]));
			Assert.False(scroll.IsItemVisible(items[0]));
			scroll.ScrollToItem(2, ScrollPosition.Center, false);
			// Item 2 spans 100 to 150 with its middle at 125. Centring it in a 100-high view gives
			// 125 - 50 = 75.
			Assert.Equal(75, scroll.ScrollOffset);

			scroll.ScrollToOffsetAnimated(120, 0.3f);
			Assert.Equal(120, (double)view.ContentOffset.Y);
			// Six items of 50 make 300 of content. Less the 100 visible, the largest offset is
			// 200.
			Assert.Equal(200, scroll.MaxScrollOffset);
			Assert.False(scroll.IsScrolledToEnd());
			// The visible bottom reaches the end of the content at offset 200.
			scroll.ScrollOffset = 200;
			Assert.True(scroll.IsScrolledToEnd());
			Assert.False(scroll.IsScrolledToStart());
		}

		[Fact]
		public void A_stack_view_shows_one_bound_cell_per_item_and_rebuilds_on_every_change()
		{
			var factory = new Factory();
			// Registered as the app's IViewFactory, which the stack uses when the frame has no
			// adapter.
			Service<IViewFactory>.Register(factory);
			var items = new ObservableCollection<string> { "s1", "s2", "s3" };
			var frame = new ListFrame<string>(items);
			var stack = new UIStackView();

			stack.BindFrame(frame);

			var cells = Cells(stack);
			Assert.Equal(items, cells.Select(x => x.Text));
			// Each cell is bound to its string item and gets the same position for section and
			// table.
			Assert.Equal(items, cells.Select(x => x.GetBindedFrame()));
			Assert.Equal(new[] { (First, First), (Middle, Middle), (Last, Last) }, cells.Select(x => x.At));
			Assert.Equal(new[] { "String/cell", "String/cell", "String/cell" }, factory.Asked);

			items.RemoveAt(0);
			Assert.Equal(new[] { "s2", "s3" }, Cells(stack).Select(x => x.Text));
			// Removing an item rebuilds all cells: every old cell leaves the stack and is unbound.
			Assert.All(cells, x => Assert.Null(x.Superview ?? x.GetBindedFrame()));
			// A cell the stack has let go of is left alone by later rebuilds.
			var panel = new UIView();
			panel.AddSubview(cells[0]);
			cells[0].BindFrame("kept");

			frame.DataSource = new[] { "s4" };
			var single = Cells(stack).Single();
			Assert.Equal(("s4", SingleItem, SingleItem), (single.Text, single.At.Item1, single.At.Item2));
			items.Add("s5");
			// The new array replaced the ObservableCollection, so adding to the old collection is
			// no longer followed and the cell stays the same.
			Assert.Same(single, Cells(stack).Single());
			Assert.Equal((panel, "kept"), (cells[0].Superview, cells[0].GetBindedFrame()));
		}

		[Fact]
		public void A_stack_view_uses_the_frame_adapter_takes_items_from_other_views_and_unbinds_every_cell()
		{
			var item = "t1";
			var elsewhere = new UILabel();
			// The item is first bound to another label. Binding the stack moves it to a stack
			// cell, which leaves that label unbound.
			elsewhere.BindFrame(item);
			var appFactory = new Factory();
			Service<IViewFactory>.Register(appFactory);
			var adapter = new Factory();
			var frame = new ListFrame<string>(new[] { item, "t2" });
			frame.ExtendBy<IListFrameToStackViewAdapter>(adapter);
			var stack = new UIStackView();

			stack.BindFrame(frame);
			var cells = Cells(stack);
			Assert.Null(elsewhere.GetBindedFrame());
			Assert.Same(item, cells[0].GetBindedFrame());
			Assert.Equal(new[] { "String/adapter", "String/adapter" }, adapter.Asked);
			Assert.Empty(appFactory.Asked);

			// Unbind removes every cell, unbinds each one once, and stops the stack from following
			// later data source changes.
			FrameBinder.Unbind(stack);
			frame.DataSource = new[] { "t3" };

			Assert.Empty(stack.Subviews);
			Assert.All(cells, x => Assert.Equal((1, null), (x.Unbinds, x.GetBindedFrame())));
		}
	}
}
