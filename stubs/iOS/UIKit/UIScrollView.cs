// Stand-in for the iOS SDK (UIKit): scroll views, edge insets and the reuse queue the list views share.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public struct UIEdgeInsets
	{
		public nfloat Top;
		public nfloat Left;
		public nfloat Bottom;
		public nfloat Right;

		public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}
	}

	/// <summary>Content counts as visible where it meets the frame at the offset; all of it when the frame has no height.</summary>
	public class UIScrollView : UIView
	{
		CGPoint _contentOffset;

		public UIScrollView()
		{
		}

		public UIScrollView(CGRect frame) : base(frame)
		{
		}

		public override CGRect Frame
		{
			get => base.Frame;
			set
			{
				base.Frame = value;
				LayoutContent();
			}
		}

		/// <summary>Setting it calls the delegate's Scrolled when it changes, as UIKit does.</summary>
		public CGPoint ContentOffset
		{
			get => _contentOffset;
			set => SetContentOffset(value, false);
		}

		public CGSize ContentSize { get; set; }

		public UIEdgeInsets ContentInset { get; set; }

		/// <summary>Animations end at once in the stand-in.</summary>
		public void SetContentOffset(CGPoint contentOffset, bool animated)
		{
			if (contentOffset == _contentOffset)
				return;
			_contentOffset = contentOffset;
			LayoutContent();
			OnScrolled();
		}

		/// <summary>
		/// Stand-in only: the user drags the content to the offset and lifts the finger; with
		/// willDecelerate the content then coasts and comes to rest there.
		/// </summary>
		public void SimulateScroll(CGPoint offset, bool willDecelerate = false)
		{
			SetContentOffset(offset, false);
			OnDraggingEnded(willDecelerate);
			if (!willDecelerate)
				return;
			OnDecelerationStarted();
			OnDecelerationEnded();
		}

		internal bool IsVisible(CGRect rect) =>
			Bounds.Height <= 0 || (rect.Bottom > _contentOffset.Y && rect.Y < _contentOffset.Y + Bounds.Height);

		/// <summary>Scrolls a content rectangle into view at the top, middle or bottom, or, for None, minimally.</summary>
		internal void ScrollRectTo(CGRect rect, UITableViewScrollPosition position, bool animated)
		{
			var height = Bounds.Height;
			var y = _contentOffset.Y;
			if (position == UITableViewScrollPosition.Top)
				y = rect.Y;
			else if (position == UITableViewScrollPosition.Middle)
				y = rect.Y + (rect.Height - height) / 2;
			else if (position == UITableViewScrollPosition.Bottom || (position == UITableViewScrollPosition.None && rect.Bottom > y + height))
				y = rect.Bottom - height;
			if (position == UITableViewScrollPosition.None && rect.Y < _contentOffset.Y)
				y = rect.Y;
			y = nfloat.Max(-ContentInset.Top, nfloat.Min(y, ContentSize.Height + ContentInset.Bottom - height));
			SetContentOffset(new CGPoint(_contentOffset.X, y), animated);
		}

		internal static NSIndexPath[] Sorted(IEnumerable<NSIndexPath> paths) =>
			paths.OrderBy(p => p.Section).ThenBy(p => p.Row).ToArray();

		/// <summary>Shows the content that came into view and recycles what left it.</summary>
		internal virtual void LayoutContent()
		{
		}

		internal virtual void OnScrolled()
		{
		}

		internal virtual void OnDraggingEnded(bool willDecelerate)
		{
		}

		internal virtual void OnDecelerationStarted()
		{
		}

		internal virtual void OnDecelerationEnded()
		{
		}
	}

	/// <summary>A cell or header/footer view the list views recycle.</summary>
	internal interface IReusableView
	{
		NSString ReuseId { get; set; }

		void PrepareForReuse();
	}

	/// <summary>Registered classes and views waiting for reuse, by reuse identifier.</summary>
	internal class ReuseQueue<T> where T : UIView, IReusableView
	{
		readonly Dictionary<string, Type> _classes = new Dictionary<string, Type>();
		readonly List<T> _waiting = new List<T>();

		public void Register(Type type, string identifier) => _classes[identifier] = type;

		public void Add(T view)
		{
			if (view.ReuseId != null)
				_waiting.Add(view);
		}

		/// <summary>A waiting view after PrepareForReuse, else a new one of the registered class, else null.</summary>
		public T Dequeue(string identifier)
		{
			var index = _waiting.FindIndex(v => (string)v.ReuseId == identifier);
			if (index >= 0)
			{
				var view = _waiting[index];
				_waiting.RemoveAt(index);
				view.PrepareForReuse();
				return view;
			}
			if (!_classes.TryGetValue(identifier, out var type) || type == null)
				return null;
			var created = Create(type);
			created.ReuseId = new NSString(identifier);
			return created;
		}

		/// <summary>Made through the handle constructor as UIKit does, else the parameterless one.</summary>
		static T Create(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			var handle = type.GetConstructor(flags, new[] { typeof(NativeHandle) });
			if (handle != null)
				return (T)handle.Invoke(new object[] { default(NativeHandle) });
			var pointer = type.GetConstructor(flags, new[] { typeof(IntPtr) });
			if (pointer != null)
				return (T)pointer.Invoke(new object[] { IntPtr.Zero });
			return (T)Activator.CreateInstance(type, true);
		}
	}
}
