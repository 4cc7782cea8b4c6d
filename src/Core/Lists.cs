using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix
{
	public interface IDataSourceProvider
	{
		IEnumerable DataSource { get; }

		object GetItemAtIndex(int index);
	}

	/// <summary>
	/// A list of items shown by a list view. Items is the list under the name map frames use;
	/// SelectedItemsIndexes are indexes into DataSource and never read as null.
	/// </summary>
	public interface IListFrame : IFrame, IDataSourceProvider
	{
		IEnumerable Items { get; }

		int[] SelectedItemsIndexes { get; set; }

		int IndexOf(object item);

		string GetItemType(object item);

		string GetItemCategory(object item);

		string GetCategoryStyle(string category);

		void ItemClick(object item);

		void ItemLongClick(object item);
	}

	public enum ScrollPosition
	{
		None,
		Start,
		Center,
		End,
	}

	/// <summary>
	/// Where an item stands in its section or list. The names of the older cells are aliases.
	/// </summary>
	public enum ItemPositionEnum
	{
		None = 0,
		Middle = None,
		MiddleItem = None,
		First = 1,
		FirstItem = First,
		Last = 2,
		LastItem = Last,
		FirstAndLast = First | Last,
		Unique = FirstAndLast,
		Alone = FirstAndLast,
		SingleItem = FirstAndLast,
	}

	/// <summary>
	/// Scrolling of the collection view a list frame is bound to, found with
	/// As&lt;IScrollManager&gt;().
	/// </summary>
	public interface IScrollManager
	{
		void ScrollToItem(object item, ScrollPosition position, bool animated);

		void ScrollToItem(int index, ScrollPosition position, bool animated);

		bool IsItemVisible(object item);

		bool IsScrolledToEnd();

		bool IsScrolledToStart();

		object[] GetVisibleItems();

		void ScrollToOffsetAnimated(int offset, float duration);

		float ScrollOffset { get; set; }

		float MaxScrollOffset { get; }
	}

	/// <summary>
	/// The view factory an app registers; stack views ask it for cells with the role "cell".
	/// </summary>
	public interface IViewFactory
	{
		object CreateView(string type, string role);
	}

	public static class EnumerableExtentionMethods
	{
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key) =>
			source.TryGetValue(key, out var value) ? value : default;

		public static IEnumerable<T> AppendItem<T>(this IEnumerable<T> source, T item) => source.Append(item);

		public static void Foreach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
				action(item);
		}
	}
}

namespace SolmeTix.Presentation.Managers
{
	/// <summary>
	/// Scrolling of the table view a list frame is bound to.
	/// </summary>
	public interface IScrollManager
	{
		void ScrollToItem(object item, bool animated);

		void ScrollToItem(int index, bool animated);

		bool IsItemVisible(object item);

		bool IsScrolledToEnd();

		bool IsScrolledToStart();

		object[] GetVisibleItems();
	}
}

namespace SolmeTix.Presentation.Frames
{
	/// <summary>
	/// A list of T. ItemType, ItemCategory and CategoryStyle choose the cell, section and section
	/// view of each item; ItemClicked and ItemLongClicked report the user's taps.
	/// </summary>
	public class ListFrame<T> : BaseFrame, IListFrame where T : class
	{
		IEnumerable<T> _dataSource;
		int[] _selectedItemsIndexes = new int[0];

		public ListFrame(IEnumerable<T> dataSource = null)
		{
			_dataSource = dataSource ?? new List<T>();
		}

		public event Action<T> ItemClicked;

		public event Action<T> ItemLongClicked;

		public Func<T, string> ItemType { get; set; } = item => typeof(T).Name;

		public Func<T, string> ItemCategory { get; set; } = item => null;

		public Func<string, string> CategoryStyle { get; set; } = category => category;

		public IEnumerable<T> DataSource
		{
			get => _dataSource;
			set => Set(ref _dataSource, value ?? new List<T>());
		}

		IEnumerable IDataSourceProvider.DataSource => DataSource;

		IEnumerable IListFrame.Items => DataSource;

		public int[] SelectedItemsIndexes
		{
			get => _selectedItemsIndexes;
			set => Set(ref _selectedItemsIndexes, value ?? new int[0]);
		}

		public object GetItemAtIndex(int index) => DataSource.ElementAt(index);

		public int IndexOf(object item)
		{
			var index = 0;
			foreach (var x in DataSource)
			{
				if (Equals(x, item))
					return index;
				index++;
			}
			return -1;
		}

		public string GetItemType(object item) => ItemType((T)item);

		public string GetItemCategory(object item) => ItemCategory((T)item);

		public string GetCategoryStyle(string category) => CategoryStyle(category);

		public void ItemClick(object item) => ItemClicked?.Invoke((T)item);

		public void ItemLongClick(object item) => ItemLongClicked?.Invoke((T)item);
	}
}

namespace SolmeTix.Presentation.Frames.Extentions
{
	/// <summary>
	/// Paging of a list frame, handed in by the app with ExtendBy&lt;IVirtuallyScrollable&gt;:
	/// the table asks for the next page when scrolled to the end.
	/// </summary>
	public interface IVirtuallyScrollable
	{
		bool Enabled { get; }

		event Action<bool> NextPageLoaded;

		void RequestNextPage();
	}

	public static class VirtuallyScrollableExtentionMethods
	{
		public static IVirtuallyScrollable AsVirtuallyScrollable(this IListFrame frame) => frame.As<IVirtuallyScrollable>();
	}
}
