// Stand-in for the iOS SDK (Foundation): NSSet<T>, an immutable set of objects.
using System.Collections;
using System.Collections.Generic;

namespace Foundation
{
	public class NSSet<T> : NSObject, IEnumerable<T>
	{
		readonly HashSet<T> _items;

		public NSSet(params T[] objs)
		{
			_items = new HashSet<T>(objs);
		}

		public nuint Count => (nuint)_items.Count;

		public bool Contains(T obj) => _items.Contains(obj);

		public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
