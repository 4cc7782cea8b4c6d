// Stand-in for the iOS SDK (UIKit): responders and the view tree.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public class UIResponder : NSObject
	{
		/// <summary>The single first responder, as UIKit keeps it.</summary>
		internal static UIResponder Current { get; private set; }

		public virtual bool IsFirstResponder => Current == this;

		public virtual bool CanBecomeFirstResponder => false;

		public virtual bool BecomeFirstResponder()
		{
			if (Current == this)
				return true;
			if (!CanBecomeFirstResponder || !ShouldBeginFirstResponder())
				return false;
			if (Current != null && !Current.ResignFirstResponder())
				return false;
			Current = this;
			DidBecomeFirstResponder();
			return true;
		}

		public virtual bool ResignFirstResponder()
		{
			if (Current != this)
				return true;
			if (!ShouldEndFirstResponder())
				return false;
			Current = null;
			DidResignFirstResponder();
			return true;
		}

		public virtual void ReloadInputViews()
		{
		}

		/// <summary>Asked before this responder takes focus (UITextView's ShouldBeginEditing).</summary>
		internal virtual bool ShouldBeginFirstResponder() => true;

		/// <summary>Asked before this responder gives up focus (UITextView's ShouldEndEditing).</summary>
		internal virtual bool ShouldEndFirstResponder() => true;

		/// <summary>Raises the control's begin-editing notification.</summary>
		internal virtual void DidBecomeFirstResponder()
		{
		}

		/// <summary>Raises the control's end-editing notification.</summary>
		internal virtual void DidResignFirstResponder()
		{
		}
	}

	public class UIView : UIResponder
	{
		readonly List<UIView> _subviews = new List<UIView>();
		readonly List<UIGestureRecognizer> _gestureRecognizers = new List<UIGestureRecognizer>();
		bool _hidden;

		public UIView()
		{
		}

		public UIView(CGRect frame)
		{
			Frame = frame;
		}

		public UIView(NativeHandle handle)
		{
		}

		public virtual CGRect Frame { get; set; }

		/// <summary>
		/// Bounds here is read-only and always starts at 0,0 with the frame's size, unlike UIKit,
		/// whose bounds can be set and can have its own origin, as a scrolled UIScrollView has.
		/// </summary>
		public CGRect Bounds => new CGRect(0, 0, Frame.Width, Frame.Height);

		public UIColor BackgroundColor { get; set; }

		public virtual bool Hidden
		{
			get => _hidden;
			set => _hidden = value;
		}

		public bool UserInteractionEnabled { get; set; } = true;

		public nfloat Alpha { get; set; } = 1;

		public UIView Superview { get; private set; }

		public UIView[] Subviews => _subviews.ToArray();

		public UIWindow Window
		{
			get
			{
				for (var view = this; view != null; view = view.Superview)
					if (view is UIWindow window)
						return window;
				return null;
			}
		}

		/// <summary>Null when there are none, as UIKit returns nil.</summary>
		public UIGestureRecognizer[] GestureRecognizers
		{
			get => _gestureRecognizers.Count == 0 ? null : _gestureRecognizers.ToArray();
			set
			{
				foreach (var recognizer in _gestureRecognizers)
					recognizer.View = null;
				_gestureRecognizers.Clear();
				foreach (var recognizer in value ?? Array.Empty<UIGestureRecognizer>())
					AddGestureRecognizer(recognizer);
			}
		}

		public virtual void AddSubview(UIView view)
		{
			if (view.Superview != null)
				view.RemoveFromSuperviewSilently();
			_subviews.Add(view);
			view.Superview = this;
			view.MovedToSuperview();
		}

		public void BringSubviewToFront(UIView view)
		{
			if (_subviews.Remove(view))
				_subviews.Add(view);
		}

		public virtual void RemoveFromSuperview()
		{
			if (Superview == null)
				return;
			RemoveFromSuperviewSilently();
			MovedToSuperview();
		}

		internal virtual void RemoveFromSuperviewSilently()
		{
			Superview.WillRemoveSubview(this);
			Superview._subviews.Remove(this);
			Superview = null;
		}

		public virtual void MovedToSuperview()
		{
		}

		/// <summary>Called on the superview before a subview leaves it.</summary>
		public virtual void WillRemoveSubview(UIView uiview)
		{
		}

		public void AddGestureRecognizer(UIGestureRecognizer g)
		{
			_gestureRecognizers.Add(g);
			g.View = this;
		}

		public void RemoveGestureRecognizer(UIGestureRecognizer g)
		{
			if (_gestureRecognizers.Remove(g))
				g.View = null;
		}

		/// <summary>Resigns the first responder if it is this view or one of its descendants.</summary>
		public bool EndEditing(bool force)
		{
			// With force true this stub reports success but leaves the first responder in place
			// when it refuses to resign, unlike UIKit, which forces it to resign without asking
			// it.
			if (UIResponder.Current is UIView view && IsAncestorOf(view))
				return view.ResignFirstResponder() || force;
			return true;
		}

		bool IsAncestorOf(UIView view)
		{
			for (; view != null; view = view.Superview)
				if (view == this)
					return true;
			return false;
		}

		public virtual void SizeToFit()
		{
		}

		public virtual void LayoutIfNeeded()
		{
		}

		public virtual void UpdateConstraints()
		{
		}

		public virtual void SetNeedsLayout()
		{
		}

		/// <summary>Animations are applied at once in the stand-in.</summary>
		public static void BeginAnimations(string animationID)
		{
		}

		public static void SetAnimationDuration(double duration)
		{
		}

		public static void SetAnimationDelay(double delay)
		{
		}

		public static void CommitAnimations()
		{
		}
	}

	public class UIColor : NSObject
	{
		public static UIColor Clear { get; } = new UIColor(0, 0, 0, 0);
		public static UIColor White { get; } = new UIColor(1, 1, 1, 1);
		public static UIColor Black { get; } = new UIColor(0, 0, 0, 1);

		public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			Red = red;
			Green = green;
			Blue = blue;
			Alpha = alpha;
		}

		public nfloat Red { get; }
		public nfloat Green { get; }
		public nfloat Blue { get; }
		public nfloat Alpha { get; }

		public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) =>
			new UIColor(red, green, blue, alpha);
	}

	public class UIWindow : UIView
	{
		public UIViewController RootViewController { get; set; }

		/// <summary>
		/// IsKeyWindow is a plain settable flag in this stub, unlike UIKit, where it is read-only
		/// and changes only through MakeKeyWindow.
		/// </summary>
		public bool IsKeyWindow { get; set; }
	}

	public class UIViewController : UIResponder
	{
		UIView _view;

		public UIView View
		{
			// The getter makes an empty UIView without calling LoadView or ViewDidLoad, unlike
			// UIKit, which loads the view through them.
			get => _view ??= new UIView();
			set => _view = value;
		}

		public bool IsViewLoaded => _view != null;

		public UIViewController ParentViewController { get; set; }

		public UIViewController PresentingViewController { get; set; }
	}

	public class UIGestureRecognizer : NSObject
	{
		readonly List<Action> _targets = new List<Action>();

		public UIView View { get; internal set; }

		public bool CancelsTouchesInView { get; set; } = true;

		public object AddTarget(Action action)
		{
			_targets.Add(action);
			return action;
		}

		/// <summary>Stand-in only: where the simulated touch lands, in window coordinates.</summary>
		public CGPoint Location { get; set; }

		/// <summary>The touch in the view's own coordinates: the window point less the frame origins
		/// of the view and its superviews.</summary>
		public CGPoint LocationInView(UIView view)
		{
			var point = Location;
			// Only frame origins are subtracted, so transforms and scrolled bounds origins are
			// ignored here, unlike UIKit's LocationInView.
			for (var v = view; v != null; v = v.Superview)
				point = new CGPoint(point.X - v.Frame.X, point.Y - v.Frame.Y);
			return point;
		}

		/// <summary>Stand-in only: the user performs the gesture at the given point; a view with user
		/// interaction off receives no touches, so nothing is recognized there.</summary>
		public void SimulateRecognition(CGPoint location = default)
		{
			if (View != null && !View.UserInteractionEnabled)
				return;
			Location = location;
			OnRecognized();
			foreach (var target in _targets.ToArray())
				target();
		}

		internal virtual void OnRecognized()
		{
		}
	}

	public class UIGestureRecognizerDelegate : NSObject
	{
		public virtual bool ShouldRecognizeSimultaneously(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer) => false;
	}

	public class UITapGestureRecognizer : UIGestureRecognizer
	{
		readonly Action<UITapGestureRecognizer> _action;

		public UITapGestureRecognizer()
		{
		}

		public UITapGestureRecognizer(Action<UITapGestureRecognizer> action)
		{
			_action = action;
		}

		internal override void OnRecognized() => _action?.Invoke(this);
	}

	public class UILongPressGestureRecognizer : UIGestureRecognizer
	{
		readonly Action<UILongPressGestureRecognizer> _action;

		public UILongPressGestureRecognizer(Action<UILongPressGestureRecognizer> action)
		{
			_action = action;
		}

		internal override void OnRecognized() => _action?.Invoke(this);
	}
}
