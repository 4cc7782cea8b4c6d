/*
 * Provides the frame models that the UI reads and writes. Interfaces describe what is exposed, and
 * BaseFrame subclasses keep each value in a field and change it through Set. Derived values such
 * as DisplayText and DisplayHint have no setter, so the setter of each property they are computed
 * from also raises their change notification when Set returns true. Members that stand for actions
 * (Execute, RequestEditorAction and the PageLoading methods) only raise events, and subscribers do
 * the work. RefreshableFrame runs a supplied refresh on the thread pool and reports its result
 * through OnRefreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolmeTix.Presentation;

namespace SolmeTix
{
	public interface ITextFrame : IFrame
	{
		string Text { get; }

		string DisplayText { get; }
	}

	public interface IButtonFrame : IFrame
	{
		string Text { get; }
	}

	public interface ICommandFrame : IFrame
	{
		void Execute();
	}

	public interface IUriImageFrame : IFrame
	{
		string Uri { get; }
	}

	public enum InputType
	{
		Text,
		Email,
		Number,
		Phone,
		Password,
	}

	/// <summary>
	/// What the return key asks for. The names of the older binders are aliases: Normal is
	/// ClearText, Continue is SignIn and Send is Skip.
	/// </summary>
	public enum EditorRequestType
	{
		ClearText,
		/// <summary>
		/// Each alias shares its value with the name it stands for, so Normal == ClearText is true.
		/// A switch cannot list both names as cases, and ToString on such a value may print either
		/// name.
		/// </summary>
		Normal = ClearText,
		Next,
		Search,
		Done,
		SignIn,
		Continue = SignIn,
		Skip,
		Send = Skip,
	}

	/// <summary>
	/// Text is the value being edited; DisplayText is what is shown while not editing.
	/// MaxLength of zero or less means no limit.
	/// </summary>
	public interface ITextEditorFrame : IEditorFrame
	{
		string Text { get; set; }

		string DisplayText { get; }

		string Hint { get; }

		int MaxLength { get; }

		InputType InputType { get; }
	}

	public interface IWebFrame : IFrame
	{
		string Content { get; set; }

		Uri Url { get; set; }

		Func<Task> ClearCookiesMethod { get; set; }

		void PageLoadingStarted(Uri url);

		void PageLoadingFinished(Uri url);

		void PageLoadingFailed(Uri url, Exception error);
	}

	/// <summary>
	/// Navigation of the web view a web frame is bound to, found with As&lt;IWebManager&gt;().
	/// </summary>
	public interface IWebManager
	{
		bool CanGoBack();

		bool CanGoForward();

		void GoBack();

		void GoForward();

		void Reload();

		void StopLoading();

		bool IsLoading();

		string GetPageTitle();

		Task<string> EvaluateJavascript(string javascript);
	}

	/// <summary>
	/// DisplayText shows Text.
	/// </summary>
	public class TextFrame : BaseFrame, ITextFrame
	{
		string _text;

		public string Text
		{
			get => _text;
			set
			{
				// DisplayText is computed from Text and has no setter, so a change to Text must
				// also announce DisplayText. When Set returns false, nothing is raised.
				if (Set(ref _text, value))
					RaisePropertyChanged(nameof(DisplayText));
			}
		}

		public string DisplayText => Text;
	}

	public class CommandFrame : BaseFrame, ICommandFrame
	{
		public event Action Executed;

		/// <summary>
		/// With no subscriber this does nothing. Handlers run synchronously on the caller's thread
		/// in subscription order, and an exception from one of them stops the rest.
		/// </summary>
		public void Execute()
		{
			Executed?.Invoke();
		}
	}

	public class UriImageFrame : BaseFrame, IUriImageFrame
	{
		string _uri;

		public string Uri
		{
			get => _uri;
			set => Set(ref _uri, value);
		}
	}

	/// <summary>
	/// DisplayText shows Text and DisplayHint shows Hint.
	/// </summary>
	public class TextEditorFrame : EditorFrame, ITextEditorFrame
	{
		string _text;
		string _hint;
		int _maxLength;
		InputType _inputType;

		public string Text
		{
			get => _text;
			set
			{
				// Raising DisplayText here also covers subclasses whose DisplayText falls back to
				// Text, such as ValueEditorFrame while its Value is unset.
				if (Set(ref _text, value))
					RaisePropertyChanged(nameof(DisplayText));
			}
		}

		public virtual string DisplayText => Text;

		public string Hint
		{
			get => _hint;
			set
			{
				// DisplayHint is overridden below to read Hint, so its notification has to come
				// from this setter.
				if (Set(ref _hint, value))
					RaisePropertyChanged(nameof(DisplayHint));
			}
		}

		public override string DisplayHint => Hint;

		public int MaxLength
		{
			get => _maxLength;
			set => Set(ref _maxLength, value);
		}

		public InputType InputType
		{
			get => _inputType;
			set => Set(ref _inputType, value);
		}
	}

	/// <summary>
	/// An editor whose value is typed; DisplayText shows a set Value, and Text while Value is unset.
	/// </summary>
	public class ValueEditorFrame<T> : TextEditorFrame
	{
		T _value;

		/// <summary>
		/// A value counts as unset when it equals default(T). For int, a Value of 0 shows Text
		/// while 5 shows "5". For a reference type, null shows Text, which also keeps ToString from
		/// being called on null.
		/// </summary>
		public override string DisplayText => EqualityComparer<T>.Default.Equals(_value, default) ? Text : _value.ToString();

		public T Value
		{
			get => _value;
			set
			{
				if (Set(ref _value, value))
					RaisePropertyChanged(nameof(DisplayText));
			}
		}
	}

	public class WebFrame : BaseFrame, IWebFrame
	{
		string _content;
		Uri _url;

		public event Action<Uri> LoadingStarted;

		public event Action<Uri> LoadingFinished;

		public event Action<Uri, Exception> LoadingFailed;

		public string Content
		{
			get => _content;
			set => Set(ref _content, value);
		}

		public Uri Url
		{
			get => _url;
			set => Set(ref _url, value);
		}

		/// <summary>
		/// Set by the binder of the web view; deletes that view's cookies.
		/// </summary>
		public Func<Task> ClearCookiesMethod { get; set; }

		/// <summary>
		/// These only forward to the matching events, and they do nothing when no one subscribes.
		/// </summary>
		public void PageLoadingStarted(Uri url) => LoadingStarted?.Invoke(url);

		public void PageLoadingFinished(Uri url) => LoadingFinished?.Invoke(url);

		public void PageLoadingFailed(Uri url, Exception error) => LoadingFailed?.Invoke(url, error);
	}
}

namespace SolmeTix.Presentation
{
	public interface IEditorFrame : IFrame
	{
		bool Active { get; set; }

		string DisplayHint { get; }

		EditorRequestType ReturnKeyType { get; }

		bool DoneToolbarRequired { get; }

		string DoneToolbarButtonName { get; }

		void RequestEditorAction(EditorRequestType requestType);
	}

	/// <summary>
	/// A chooser among items; SelectedItemIndex below zero means none, and DisplayText is the
	/// selected item's text.
	/// </summary>
	public interface ISelectorFrame : IEditorFrame
	{
		bool CurrentValueIsSelected { get; }

		IEnumerable<ITextFrame> Items { get; }

		int SelectedItemIndex { get; set; }

		string DisplayText { get; }
	}

	public enum DateInputMode
	{
		Date,
		Time,
		DateTime,
		DateAndTime,
	}

	public enum DateInputStyle
	{
		Spinner,
		Inline,
		Compact,
	}

	/// <summary>
	/// A null SelectedDate shows now, null limits are open, and a null TimeZone is the system's.
	/// </summary>
	public interface IDateTimeFrame : IFrame
	{
		DateTime? SelectedDate { get; set; }

		DateTime? MinDate { get; }

		DateTime? MaxDate { get; }

		int MinuteInterval { get; }

		TimeZoneInfo TimeZone { get; }

		DateInputMode Mode { get; }

		DateInputStyle Style { get; }
	}

	public interface ICheckBoxFrame : IFrame
	{
		bool? Checked { get; set; }
	}

	public interface IProgressBarFrame : IFrame
	{
		double Value { get; }

		double MinValue { get; }

		double MaxValue { get; }
	}

	public interface IRadioGroupFrame : IFrame
	{
		IEnumerable Items { get; }

		int SelectedItemIndex { get; set; }
	}

	public interface IImageFrame : IFrame
	{
		string Uri { get; }
	}

	public interface IBase64ImageFrame : IFrame
	{
		string Source { get; }
	}

	public interface IErrorPanelFrame : IFrame
	{
		ITextFrame ErrorMessage { get; }
	}

	/// <summary>
	/// Focus, hint and return-key settings shared by the editors. RequestEditorAction raises
	/// EditorActionRequested.
	/// </summary>
	public class EditorFrame : BaseFrame, IEditorFrame
	{
		bool _active;
		string _displayHint;
		EditorRequestType _returnKeyType;
		bool _doneToolbarRequired;
		string _doneToolbarButtonName;

		public event Action<EditorRequestType> EditorActionRequested;

		public bool Active
		{
			get => _active;
			set => Set(ref _active, value);
		}

		public virtual string DisplayHint
		{
			get => _displayHint;
			set => Set(ref _displayHint, value);
		}

		public EditorRequestType ReturnKeyType
		{
			get => _returnKeyType;
			set => Set(ref _returnKeyType, value);
		}

		public bool DoneToolbarRequired
		{
			get => _doneToolbarRequired;
			set => Set(ref _doneToolbarRequired, value);
		}

		public string DoneToolbarButtonName
		{
			get => _doneToolbarButtonName;
			set => Set(ref _doneToolbarButtonName, value);
		}

		public void RequestEditorAction(EditorRequestType requestType)
		{
			// With no handler attached the request is dropped, and nothing here compares it with
			// ReturnKeyType.
			EditorActionRequested?.Invoke(requestType);
		}
	}

	public class SelectorFrame : EditorFrame, ISelectorFrame
	{
		IEnumerable<ITextFrame> _items;
		/// <summary>
		/// Starts at -1, the value for no selection, so a new selector has a null DisplayText.
		/// </summary>
		int _selectedItemIndex = -1;

		/// <summary>
		/// This is a plain auto-property that does not go through Set, so writing it raises no
		/// change notification.
		/// </summary>
		public bool CurrentValueIsSelected { get; set; }

		public IEnumerable<ITextFrame> Items
		{
			get => _items;
			set
			{
				// DisplayText depends on both Items and SelectedItemIndex, so a change to either
				// one announces it.
				if (Set(ref _items, value))
					RaisePropertyChanged(nameof(DisplayText));
			}
		}

		public int SelectedItemIndex
		{
			get => _selectedItemIndex;
			set
			{
				if (Set(ref _selectedItemIndex, value))
					RaisePropertyChanged(nameof(DisplayText));
			}
		}

		/// <summary>
		/// Gives null when the index is negative or Items is null. An index past the end also gives
		/// null through ElementAtOrDefault, for example three items and index 5. Because Items can
		/// be any IEnumerable, each read may enumerate it again.
		/// </summary>
		public string DisplayText => SelectedItemIndex >= 0 ? Items?.ElementAtOrDefault(SelectedItemIndex)?.DisplayText : null;
	}

	public class DateTimeFrame : EditorFrame, IDateTimeFrame
	{
		DateTime? _selectedDate;
		DateTime? _minDate;
		DateTime? _maxDate;
		/// <summary>
		/// The default is one-minute steps. Any other value is stored unchecked, including zero and
		/// negative numbers.
		/// </summary>
		int _minuteInterval = 1;
		TimeZoneInfo _timeZone;
		DateInputMode _mode;
		DateInputStyle _style;

		public DateTime? SelectedDate
		{
			get => _selectedDate;
			set => Set(ref _selectedDate, value);
		}

		public DateTime? MinDate
		{
			get => _minDate;
			set => Set(ref _minDate, value);
		}

		public DateTime? MaxDate
		{
			get => _maxDate;
			set => Set(ref _maxDate, value);
		}

		public int MinuteInterval
		{
			get => _minuteInterval;
			set => Set(ref _minuteInterval, value);
		}

		public TimeZoneInfo TimeZone
		{
			get => _timeZone;
			set => Set(ref _timeZone, value);
		}

		public DateInputMode Mode
		{
			get => _mode;
			set => Set(ref _mode, value);
		}

		public DateInputStyle Style
		{
			get => _style;
			set => Set(ref _style, value);
		}
	}

	public class CheckBoxFrame : BaseFrame, ICheckBoxFrame
	{
		bool? _checked;

		public bool? Checked
		{
			get => _checked;
			set => Set(ref _checked, value);
		}
	}

	public class ProgressBarFrame : BaseFrame, IProgressBarFrame
	{
		double _value;
		double _minValue;
		/// <summary>
		/// The default range is 0 to 100. Value is not clamped, so 150 stays 150, and MinValue may
		/// exceed MaxValue.
		/// </summary>
		double _maxValue = 100;

		public double Value
		{
			get => _value;
			set => Set(ref _value, value);
		}

		public double MinValue
		{
			get => _minValue;
			set => Set(ref _minValue, value);
		}

		public double MaxValue
		{
			get => _maxValue;
			set => Set(ref _maxValue, value);
		}
	}

	public class RadioGroupFrame : BaseFrame, IRadioGroupFrame
	{
		/// <summary>
		/// -1 means no choice. The setter does not check the index against Items.
		/// </summary>
		int _selectedItemIndex = -1;

		/// <summary>
		/// Items is fixed for the frame's life. The params array is kept as given, so calling with
		/// no arguments gives an empty list. A caller that passes its own array can still change
		/// its entries later, and no notification is raised.
		/// </summary>
		public RadioGroupFrame(params string[] items)
		{
			Items = items;
		}

		public IEnumerable Items { get; }

		public int SelectedItemIndex
		{
			get => _selectedItemIndex;
			set => Set(ref _selectedItemIndex, value);
		}
	}

	public class Base64ImageFrame : BaseFrame, IBase64ImageFrame
	{
		string _source;

		public string Source
		{
			get => _source;
			set => Set(ref _source, value);
		}
	}

	public class ErrorPanelFrame : BaseFrame, IErrorPanelFrame
	{
		/// <summary>
		/// The instance is created once and is read-only, so a binding can hold on to it. Change
		/// the message through its Text.
		/// </summary>
		public TextFrame ErrorMessage { get; } = new TextFrame();

		/// <summary>
		/// The explicit implementation gives IErrorPanelFrame callers this same instance.
		/// </summary>
		ITextFrame IErrorPanelFrame.ErrorMessage => ErrorMessage;
	}

	/// <summary>
	/// DisplayText holds HTML.
	/// </summary>
	public class HtmlFormatedTextFrame : BaseFrame
	{
		string _displayText;

		public string DisplayText
		{
			get => _displayText;
			set => Set(ref _displayText, value);
		}
	}
}

namespace SolmeTix.Presentation.Frames
{
	public class ByteArrayImageFrame : BaseFrame
	{
		byte[] _data;

		/// <summary>
		/// The array is stored by reference. Changing its bytes in place does not go through Set
		/// and raises nothing.
		/// </summary>
		public byte[] Data
		{
			get => _data;
			set => Set(ref _data, value);
		}
	}

	public class IndicatorFrame : BaseFrame
	{
		bool _exists;

		public bool Exists
		{
			get => _exists;
			set => Set(ref _exists, value);
		}
	}
}

namespace SolmeTix.Presentation.Frames.Extentions
{
	public enum RefreshResultEnum
	{
		Success,
		Failure,
	}

	/// <summary>
	/// StartRefresh runs the refresh; OnRefreshed reports its outcome on the main thread, failure
	/// included.
	/// </summary>
	public class RefreshableFrame : BaseFrame
	{
		readonly Func<Task> _refresh;

		public RefreshableFrame(Func<Task> refresh)
		{
			_refresh = refresh;
		}

		public event Action<RefreshResultEnum> OnRefreshed;

		public void StartRefresh()
		{
			// Task.Run with a Func<Task> starts the delegate on the thread pool and returns a task
			// that completes along with the inner task. An exception from _refresh, whether thrown
			// at once or later, therefore lands in refresh and does not escape StartRefresh. A
			// null _refresh makes Task.Run throw ArgumentNullException here.
			var refresh = Task.Run(_refresh);
			// IsCompletedSuccessfully is false for both a faulted and a cancelled task, so either
			// one reports Failure, and the exception itself is not passed on.
			refresh.OnContinueOnUI(() => OnRefreshed?.Invoke(refresh.IsCompletedSuccessfully ? RefreshResultEnum.Success : RefreshResultEnum.Failure));
		}
	}
}
