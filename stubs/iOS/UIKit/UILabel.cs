// Stand-in for the iOS SDK (UIKit): display views (label, image view, indicators, stack view, picker view).
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public class UILabel : UIView
	{
		string _text;
		NSAttributedString _attributedText;
		UIFont _font = UIFont.SystemFontOfSize(17);

		public UILabel()
		{
		}

		public UILabel(CGRect frame) : base(frame)
		{
		}

		/// <summary>The plain text; after AttributedText is set, that string's characters.</summary>
		public string Text
		{
			get => _attributedText != null ? _attributedText.Value : _text;
			set
			{
				_text = value;
				_attributedText = null;
			}
		}

		/// <summary>
		/// The instance last assigned, so a mutable string stays mutable and edits made to it in
		/// place show in the label (the stand-in's choice). After
		/// Text is set, a new immutable string of that text (null for null), as UIKit returns.
		/// </summary>
		public NSAttributedString AttributedText
		{
			get => _attributedText ?? (_text == null ? null : new NSAttributedString(_text));
			set
			{
				_attributedText = value;
				_text = null;
			}
		}

		/// <summary>The system font of 17 points unless set; null restores it.</summary>
		public UIFont Font
		{
			get => _font;
			set => _font = value ?? UIFont.SystemFontOfSize(17);
		}

		public UIColor TextColor { get; set; }

		public nint Lines { get; set; } = 1;

		public nfloat PreferredMaxLayoutWidth { get; set; }
	}

	/// <summary>User interaction is off by default, as in UIKit.</summary>
	public class UIImageView : UIView
	{
		public UIImageView()
		{
			UserInteractionEnabled = false;
		}

		public UIImageView(CGRect frame) : base(frame)
		{
			UserInteractionEnabled = false;
		}

		public UIImageView(UIImage image) : this()
		{
			Image = image;
		}

		public UIImage Image { get; set; }
	}

	public class UIActivityIndicatorView : UIView
	{
		public UIActivityIndicatorView()
		{
		}

		public UIActivityIndicatorView(CGRect frame) : base(frame)
		{
		}

		public bool IsAnimating { get; private set; }

		public UIColor Color { get; set; }

		public void StartAnimating() => IsAnimating = true;

		public void StopAnimating() => IsAnimating = false;
	}

	public class UIProgressView : UIView
	{
		float _progress;

		public UIProgressView()
		{
		}

		public UIProgressView(CGRect frame) : base(frame)
		{
		}

		/// <summary>Kept within 0..1 as UIKit does (NaN stays NaN).</summary>
		public float Progress
		{
			get => _progress;
			set => _progress = Math.Clamp(value, 0f, 1f);
		}

		public void SetProgress(float progress, bool animated) => Progress = progress;
	}

	public class UIStackView : UIView
	{
		readonly List<UIView> _arranged = new List<UIView>();

		public UIStackView()
		{
		}

		public UIStackView(CGRect frame) : base(frame)
		{
		}

		public UIView[] ArrangedSubviews => _arranged.ToArray();

		/// <summary>Appends the view to the arranged views and to the subviews.</summary>
		public void AddArrangedSubview(UIView view)
		{
			_arranged.Remove(view);
			_arranged.Add(view);
			if (view.Superview != this)
				AddSubview(view);
		}

		/// <summary>As in UIKit the view stays a subview; only RemoveFromSuperview takes it out.</summary>
		public void RemoveArrangedSubview(UIView view) => _arranged.Remove(view);

		public override void WillRemoveSubview(UIView uiview)
		{
			_arranged.Remove(uiview);
			base.WillRemoveSubview(uiview);
		}
	}

	public class UIPickerViewModel : NSObject
	{
		public UIPickerViewModel()
		{
		}

		public virtual nint GetComponentCount(UIPickerView pickerView) => 0;

		public virtual nint GetRowsInComponent(UIPickerView pickerView, nint component) => 0;

		public virtual string GetTitle(UIPickerView pickerView, nint row, nint component) => null;

		public virtual void Selected(UIPickerView pickerView, nint row, nint component)
		{
		}
	}

	public class UIPickerView : UIView
	{
		readonly Dictionary<nint, nint> _selected = new Dictionary<nint, nint>();
		UIPickerViewModel _model;

		public UIPickerView()
		{
		}

		public UIPickerView(CGRect frame) : base(frame)
		{
		}

		/// <summary>Setting it reloads the components.</summary>
		public UIPickerViewModel Model
		{
			get => _model;
			set
			{
				_model = value;
				ReloadAllComponents();
			}
		}

		public nint NumberOfComponents => _model?.GetComponentCount(this) ?? 0;

		public nint RowsInComponent(nint component) => _model?.GetRowsInComponent(this, component) ?? 0;

		public void Select(nint row, nint component, bool animated) => _selected[component] = row;

		/// <summary>The selected row: 0 until one is chosen when the component has rows, else -1.</summary>
		public virtual nint SelectedRowInComponent(nint component)
		{
			if (_selected.TryGetValue(component, out var row))
				return row;
			return RowsInComponent(component) > 0 ? 0 : -1;
		}

		/// <summary>Asks the model again; selections beyond the new row counts move to the last row.</summary>
		public void ReloadAllComponents()
		{
			foreach (var component in _selected.Keys.ToArray())
			{
				var rows = RowsInComponent(component);
				if (_selected[component] >= rows)
					_selected[component] = rows - 1;
			}
		}

		/// <summary>Stand-in only: the user turns a wheel to a row; the row is selected, then Model.Selected is called.</summary>
		public void SimulateSelect(nint row, nint component = 0)
		{
			Select(row, component, true);
			_model?.Selected(this, row, component);
		}
	}
}
