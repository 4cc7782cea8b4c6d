using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace SolmeTix.Trimming
{
	/// <summary>
	/// The binder and store types known by name, in registration order. FrameBinder looks for
	/// binders here only, so the order decides which binder runs first.
	/// </summary>
	public static class ReflectionTypes
	{
		static readonly List<Type> _types = new List<Type>();

		public static void Register(Type type)
		{
			lock (_types)
			{
				if (!_types.Contains(type))
					_types.Add(type);
			}
		}

		internal static Type[] Types
		{
			get
			{
				lock (_types)
					return _types.ToArray();
			}
		}
	}
}

namespace SolmeTix
{
	/// <summary>
	/// A view that releases its own bindings when unbound.
	/// </summary>
	public interface IUnbindable
	{
		void Unbind();
	}

	/// <summary>
	/// What FrameBinder needs from a binder of any view and frame type.
	/// </summary>
	internal interface IBindingController
	{
		bool TryBind(object view, object frame);

		void Release();
	}

	/// <summary>
	/// Base of every binder: ties one view to one frame. FrameBinder creates it, sets View and
	/// Frame, asks CanBind, then calls Bind; Unbind runs when the binding ends and NeedUnbind is
	/// true.
	/// </summary>
	public abstract class BindingController<TView, TFrame> : IBindingController
	{
		readonly List<Action> _unsubscribers = new List<Action>();
		CancellationTokenSource _tokenSource;

		public TView View { get; private set; }

		public TFrame Frame { get; private set; }

		public bool IsBinded { get; private set; }

		protected virtual bool CanBind => true;

		protected virtual bool NeedUnbind => true;

		protected abstract void Bind();

		/// <summary>
		/// Removes the subscriptions made through the helpers below and cancels the current token.
		/// View and Frame stay set until the override has returned.
		/// </summary>
		protected virtual void Unbind()
		{
			lock (_unsubscribers)
			{
				foreach (var unsubscribe in _unsubscribers)
					unsubscribe();
				_unsubscribers.Clear();
			}
			_tokenSource?.Cancel();
			_tokenSource = null;
		}

		/// <summary>
		/// Calls the handler each time the source raises PropertyChanged for this property name,
		/// until Unbind.
		/// </summary>
		protected void SubscribeOnPropertyChanged(INotifyPropertyChanged source, string propertyName, Action handler)
		{
			PropertyChangedEventHandler onChanged = (sender, args) =>
			{
				if (args.PropertyName == propertyName)
					handler();
			};
			source.PropertyChanged += onChanged;
			lock (_unsubscribers)
				_unsubscribers.Add(() => source.PropertyChanged -= onChanged);
		}

		/// <summary>
		/// Calls the handler each time the source's DataSource is replaced.
		/// </summary>
		protected void SubscribeOnDataSourceChanged(IListFrame source, Action handler)
		{
			SubscribeOnPropertyChanged(source, nameof(IDataSourceProvider.DataSource), handler);
		}

		/// <summary>
		/// Cancels the token handed out before and returns a new one.
		/// </summary>
		protected CancellationToken RecreateToken()
		{
			_tokenSource?.Cancel();
			_tokenSource = new CancellationTokenSource();
			return _tokenSource.Token;
		}

		bool IBindingController.TryBind(object view, object frame)
		{
			View = (TView)view;
			Frame = (TFrame)frame;
			if (!CanBind)
			{
				View = default;
				Frame = default;
				return false;
			}
			IsBinded = true;
			Bind();
			return true;
		}

		void IBindingController.Release()
		{
			if (NeedUnbind)
				Unbind();
			IsBinded = false;
			View = default;
			Frame = default;
		}
	}

	/// <summary>
	/// Binds views to frames with every registered binder that accepts both.
	/// </summary>
	public static class FrameBinder
	{
		class Binding
		{
			public object View;
			public object Frame;
			public readonly List<IBindingController> Binders = new List<IBindingController>();
		}

		static readonly object Gate = new object();
		static readonly Dictionary<object, Binding> Bindings = new Dictionary<object, Binding>(ReferenceEqualityComparer.Instance);
		static readonly Dictionary<Type, Type[]> BinderArguments = new Dictionary<Type, Type[]>();

		/// <summary>
		/// Binds the view to the frame, first dropping any binding the view already has. A null
		/// frame reaches only the binders whose frame type is string or object.
		/// </summary>
		public static void Bind(object view, object frame)
		{
			var binding = new Binding { View = view, Frame = frame };
			Binding old;
			lock (Gate)
			{
				Bindings.TryGetValue(view, out old);
				Bindings[view] = binding;
			}
			if (old != null)
				Release(old);

			foreach (var type in Trimming.ReflectionTypes.Types)
			{
				if (!Accepts(type, view, frame))
					continue;
				var binder = (IBindingController)Activator.CreateInstance(type, nonPublic: true);
				if (binder.TryBind(view, frame))
				{
					lock (Gate)
						binding.Binders.Add(binder);
				}
			}
		}

		/// <summary>
		/// Unbinds a bound view, or every view bound to the given frame. Anything else is ignored.
		/// </summary>
		public static void Unbind(object viewOrFrame)
		{
			if (viewOrFrame == null)
				return;
			List<Binding> ended;
			lock (Gate)
			{
				ended = Bindings.TryGetValue(viewOrFrame, out var binding)
					? new List<Binding> { binding }
					: Bindings.Values.Where(x => ReferenceEquals(x.Frame, viewOrFrame)).ToList();
				foreach (var item in ended)
					Bindings.Remove(item.View);
			}
			foreach (var item in ended)
				Release(item);
		}

		static void Release(Binding binding)
		{
			IBindingController[] binders;
			lock (Gate)
				binders = binding.Binders.ToArray();
			foreach (var binder in binders)
				binder.Release();
		}

		/// <summary>
		/// True for a bound view, and for a frame that is bound to some view.
		/// </summary>
		public static bool IsViewBinded(object viewOrFrame)
		{
			if (viewOrFrame == null)
				return false;
			lock (Gate)
				return Bindings.ContainsKey(viewOrFrame) || Bindings.Values.Any(x => ReferenceEquals(x.Frame, viewOrFrame));
		}

		internal static object GetFrame(object view)
		{
			lock (Gate)
				return view != null && Bindings.TryGetValue(view, out var binding) ? binding.Frame : null;
		}

		static bool Accepts(Type binderType, object view, object frame)
		{
			var arguments = GetBinderArguments(binderType);
			if (arguments == null || !arguments[0].IsInstanceOfType(view))
				return false;
			return frame == null
				? arguments[1] == typeof(string) || arguments[1] == typeof(object)
				: arguments[1].IsInstanceOfType(frame);
		}

		/// <summary>
		/// The view and frame types of a BindingController subclass, or null for other types.
		/// </summary>
		static Type[] GetBinderArguments(Type binderType)
		{
			lock (Gate)
			{
				if (BinderArguments.TryGetValue(binderType, out var known))
					return known;
				Type[] arguments = null;
				if (!binderType.IsAbstract && !binderType.ContainsGenericParameters)
				{
					for (var type = binderType.BaseType; type != null; type = type.BaseType)
					{
						if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BindingController<,>))
						{
							arguments = type.GetGenericArguments();
							break;
						}
					}
				}
				return BinderArguments[binderType] = arguments;
			}
		}
	}

	public static class FrameBinderExtentionMethods
	{
		public static void BindFrame(this object view, object frame)
		{
			FrameBinder.Bind(view, frame);
		}

		public static object GetBindedFrame(this object view)
		{
			return FrameBinder.GetFrame(view);
		}
	}
}
