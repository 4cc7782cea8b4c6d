using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolmeTix
{
	/// <summary>
	/// Ordered levels: each state includes the ones below it, so an Editable frame is also enabled
	/// and visible.
	/// </summary>
	public enum FrameState
	{
		Hidden,
		Disabled,
		Enabled,
		Editable,
		Normal = Editable,
	}

	/// <summary>
	/// A view model that views are bound to. Extensions are objects attached to the frame and
	/// found again by the exact type they were attached under.
	/// </summary>
	public interface IFrame : INotifyPropertyChanged
	{
		FrameState State { get; }

		bool Selected { get; set; }

		T As<T>() where T : class;

		void ExtendBy<T>(T extension) where T : class;
	}

	public static class FrameExtentionMethods
	{
		public static bool IsVisible(this IFrame frame) => frame.State > FrameState.Hidden;

		public static bool IsVisible(this IFrame frame, FrameState state) => frame.State >= state;

		public static bool IsEnabled(this IFrame frame) => frame.State >= FrameState.Enabled;

		public static bool IsEnabled(this IFrame frame, FrameState state) => frame.State >= state;
	}

	/// <summary>
	/// Common part of the frame classes: state, selection, extensions and change notification.
	/// </summary>
	public class BaseFrame : IFrame
	{
		readonly Dictionary<Type, object> _extentions = new Dictionary<Type, object>();
		FrameState _state = FrameState.Normal;
		bool _selected;

		public event PropertyChangedEventHandler PropertyChanged;

		public FrameState State
		{
			get => _state;
			set => Set(ref _state, value);
		}

		public bool Selected
		{
			get => _selected;
			set => Set(ref _selected, value);
		}

		public T As<T>() where T : class
		{
			lock (_extentions)
				return _extentions.TryGetValue(typeof(T), out var extention) ? (T)extention : null;
		}

		/// <summary>
		/// A later extension of the same type replaces the earlier one. A FrameExtention is also
		/// found under the type it extends, as its Instance.
		/// </summary>
		public void ExtendBy<T>(T extension) where T : class
		{
			lock (_extentions)
			{
				if (extension is Presentation.Frames.Extentions.IFrameExtention frameExtention)
					_extentions[frameExtention.ExtendedType] = frameExtention.Instance;
				_extentions[typeof(T)] = extension;
			}
		}

		protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			RaisePropertyChanged(propertyName);
			return true;
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

namespace SolmeTix.Presentation.Frames.Extentions
{
	internal interface IFrameExtention
	{
		Type ExtendedType { get; }

		object Instance { get; }
	}

	/// <summary>
	/// An extension that hands out Instance when the frame is asked for T.
	/// </summary>
	public abstract class FrameExtention<T> : IFrameExtention where T : class
	{
		public abstract T Instance { get; }

		Type IFrameExtention.ExtendedType => typeof(T);

		object IFrameExtention.Instance => Instance;
	}

	public interface IManualControlledVisibility
	{
		void ApplyVisualState(object view, bool visible);
	}
}
