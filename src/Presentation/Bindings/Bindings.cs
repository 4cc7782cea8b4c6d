/*
 * Binders that connect presentation frames (objects that raise PropertyChanged) to UIKit and
 * MapKit views, each derived from BindingController with a view type and a frame type. Most
 * binders copy the frame's current state into the view in Bind, subscribe to changes, and in
 * Unbind detach their handlers before calling base.Unbind. The two string binders copy once and
 * opt out of unbinding. The map binder syncs in both directions: frame items become map
 * annotations through a diff, and map region changes are written back to the frame. The text field
 * binder syncs text, focus and a maximum length by chaining the field's ShouldChangeCharacters
 * delegate.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.Generic;

using CoreGraphics;
using Foundation;
using UIKit;
using CoreLocation;
using MapKit;

using SolmeTix.Presentation;

namespace SolmeTix.Presentation.Bindings
{
    /// <summary>
    /// Subscribes through the base SubscribeOnPropertyChanged helper rather than a handler of its
    /// own, so this class has no Unbind override.
    /// </summary>
    public class TextFrameWithUITextViewBinder : BindingController<UITextView, ITextFrame> 
	{
		protected override void Bind()
		{
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Text), UpdateText);
			// Pushes the current text once, so the view is correct even if Text never changes
			// after binding.
			UpdateText();
		}

        void UpdateText()
        {
            View.Text = Frame.Text;
        }
    }

    /// <summary>
    /// Treats the frame's Uri as a local file path for UIImage.FromFile, and reloads the image each
    /// time Uri changes.
    /// </summary>
    internal class UriImageFrameWithUIImageViewBinder : BindingController<UIImageView, IUriImageFrame>
    {
        protected override void Bind()
        {
            Frame.PropertyChanged += OnFramePropertyChanged;
            UpdateSource();
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(IUriImageFrame.Uri))
            {
                UpdateSource();
            }
        }

        void UpdateSource()
        {
            if (Frame.Uri != null)
            {
                View.Image = UIImage.FromFile(Frame.Uri);
            }
            else
            {
                // A null Uri clears the image instead of passing null to FromFile.
                View.Image = null;
            }
        }
    }

    /// <summary>
    /// Keeps an MKMapView and a map frame in step both ways. Frame center, zoom, viewport and items
    /// go to the map, and map region changes go back to the frame.
    /// </summary>
    internal class MapFrameWithMKMapViewBinder : BindingController<MKMapView, IMapFrame>
    {
        /// <summary>
        /// Set when a collection change schedules a refresh and cleared at the start of
        /// UpdateMapItems, so a burst of changes leads to a single refresh.
        /// </summary>
        bool _refreshSheduled = false;
        /// <summary>
        /// Maps each frame item to the annotation made for it; key lookup decides whether an item
        /// is already on the map. Created lazily in UpdateMapItems and set to null in Unbind so a
        /// later Bind rebuilds it.
        /// </summary>
        Dictionary<object, MKAnnotation> _annotations;
        /// <summary>
        /// Remembered so the handler can be removed from this exact collection when Items is
        /// replaced or on Unbind.
        /// </summary>
        INotifyCollectionChanged _watchedItems;
        const int MAX_LEVEL = 20;

        protected override void Bind()
        {
            // Makes sure an annotation adapter exists for CreateAnnotation. An adapter already
            // attached to the frame is kept.
            if (Frame.As<IMapFrameToMKMapViewAdapter>() == null)
            {
                Frame.ExtendBy<IMapFrameToMKMapViewAdapter>(new DefaulMapFrameToMKMapViewAdapter());
            }

            // For example, a 300 by 600 view gives an aspect of 0.5.
            Frame.HeightToWidthAspect = (double)(View.Frame.Height / View.Frame.Width);

            WatchItems(Frame.Items);

            UpdateCenter(false);
            UpdateZoomLevel(false);

            UpdateMapItems();

            // Map and frame handlers are attached only after the initial center, zoom and items
            // are pushed.
            View.RegionChanged += OnMapRegionChanged;
            Frame.PropertyChanged += OnFramePropertyChanged;
            View.DidAddAnnotationViews += OnDidAddAnnotationViews;
        }

        /// <summary>
        /// Animates newly added annotation views dropping in from above, west to east. The views
        /// are sorted by longitude; views without an MKAnnotation sort at 1000, past any longitude,
        /// so they come last. Each animated view starts 0.02 seconds after the previous one, so the
        /// fifth starts at 0.08.
        /// </summary>
        void OnDidAddAnnotationViews(object sender, MKMapViewAnnotationEventArgs e)
        {
            double delay = 0;
            foreach (var item in e.Views.OrderBy(x => { var an = x.Annotation as MKAnnotation; if (an == null) return 1000; return an.Coordinate.Longitude; }))
            {
                // Pin views and the user location marker are skipped.
                if (item is MKPinAnnotationView || item.Annotation is MKUserLocation)
                {
                    continue;
                }

                var annotationRect = View.AnnotationVisibleRect;
                // Widens the visible rect by the view's size on every side. A 40 by 50 view adds
                // 40 left and right and 50 top and bottom, so views just off screen still animate.
                annotationRect = new CGRect(annotationRect.Left - item.Frame.Width, annotationRect.Top - item.Frame.Height, annotationRect.Width + item.Frame.Width * 2, annotationRect.Height + item.Frame.Height * 2);

                if (!annotationRect.Contains(item.Frame))
                {
                    continue;
                }

                var endFrame = item.Frame;
                var startFrame = endFrame;
                // Places the view just above the visible area; only Y changes, so it falls
                // straight down to its real frame.
                startFrame.Y = View.AnnotationVisibleRect.Y - startFrame.Height;
                item.Frame = startFrame;

                // Frame changes between BeginAnimations and CommitAnimations are animated with the
                // duration and delay set here.
                UIView.BeginAnimations("drop");
                UIView.SetAnimationDuration(0.3);
                UIView.SetAnimationDelay(delay);
                item.Frame = endFrame;
                UIView.CommitAnimations();

                delay += 0.02;
            }
        }

        /// <summary>
        /// Stops all event flow first, then releases the watched collection, then removes and
        /// disposes every annotation this binder created.
        /// </summary>
        protected override void Unbind()
        {
            View.DidAddAnnotationViews -= OnDidAddAnnotationViews;
            Frame.PropertyChanged -= OnFramePropertyChanged;

            WatchItems(null);

            View.RegionChanged -= OnMapRegionChanged;

            if (_annotations != null)
            {
                View.RemoveAnnotations(_annotations.Values.ToArray());

                foreach (var item in _annotations.Values)
                {
                    item.Dispose();
                }

                _annotations = null;
            }

            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IMapFrame.Center):
                    UpdateCenter(true);
                    break;
                case nameof(IMapFrame.ZoomLevel):
                    UpdateZoomLevel(true);
                    break;
                // A new Items collection is watched in place of the old one, and the map is diffed
                // against it at once.
                case nameof(IListFrame.Items):
                    WatchItems(Frame.Items);
                    UpdateMapItems();
                    break;
                case nameof(IMapFrame.ViewPort):
                    // A viewport set on the frame is applied to the map with animation.
                    View.SetRegion(Frame.ViewPort.TopLeft, Frame.ViewPort.BottomRight, true);
                    break;
            }
        }

        /// <summary>
        /// Moves the CollectionChanged handler from the collection it is on to the given one.
        /// </summary>
        void WatchItems(object items)
        {
            if (_watchedItems != null)
            {
                _watchedItems.CollectionChanged -= OnFrameItemsCollectionChanged;
            }

            // A null collection, or one without change notification, leaves nothing watched. Such
            // items are picked up only when the Items property itself changes.
            _watchedItems = items as INotifyCollectionChanged;
            if (_watchedItems != null)
            {
                _watchedItems.CollectionChanged += OnFrameItemsCollectionChanged;
            }
        }

        private void OnMapRegionChanged(object sender, MKMapViewChangeEventArgs e)
        {
            OnMapRegionChanged();
        }

        /// <summary>
        /// Writes the map's center, zoom, aspect and viewport back to the frame. The frame handler
        /// is detached meanwhile so these writes do not echo back into UpdateCenter,
        /// UpdateZoomLevel or SetRegion. The finally block reattaches it even if a setter throws.
        /// </summary>
        void OnMapRegionChanged()
        {
            if (!IsBinded)
            {
                return;
            }

            Frame.PropertyChanged -= OnFramePropertyChanged;

            try
            {
                Frame.Center = new Location(View.CenterCoordinate.Latitude, View.CenterCoordinate.Longitude);
                // The divide and multiply by 20 cancel, so the cast simply truncates; a map zoom
                // of 13.7 becomes 13.
                var zoomLevel = (int)(View.GetZoomLevel() / 20d * 20d);
                Frame.ZoomLevel = zoomLevel;
                Frame.HeightToWidthAspect = (double)(View.Frame.Height / View.Frame.Width);

                UpdateViewPort();
            }
            finally
            {
                Frame.PropertyChanged += OnFramePropertyChanged;
            }
        }

        /// <summary>
        /// Does nothing when the centers already match or the frame center is undefined, so an
        /// undefined center never moves the map.
        /// </summary>
        void UpdateCenter(bool animated)
        {
            if (EqualsCenters())
            {
                return;
            }

            if (Frame.Center.Undefined)
            {
                return;
            }

            View.SetCenterCoordinate(new CLLocationCoordinate2D(Frame.Center.Latitude, Frame.Center.Longitude), animated);
        }

        void UpdateZoomLevel(bool animated)
        {
            var zoomLevel = (int)(Frame.ZoomLevel / 20d * 20d);
            View.SetRegion(Frame.Center, zoomLevel, animated);
        }

        void UpdateViewPort()
        {
            // For a center of (50, 10) and a span of (2, 4), top-left is (51, 8) and bottom-right
            // is (49, 12).
            var topLeft = new Location(View.Region.Center.Latitude + View.Region.Span.LatitudeDelta / 2,
                                       View.Region.Center.Longitude  - View.Region.Span.LongitudeDelta / 2);

            var bottomRight = new Location(View.Region.Center.Latitude - View.Region.Span.LatitudeDelta / 2,
                                           View.Region.Center.Longitude  + View.Region.Span.LongitudeDelta / 2);

            Frame.ViewPort = new LocationRect(topLeft, bottomRight);
        }

        /// <summary>
        /// An invalid map coordinate counts as equal to an undefined frame center. In every other
        /// case this is an exact comparison of latitude and longitude.
        /// </summary>
        bool EqualsCenters()
        {
            if (!View.CenterCoordinate.IsValid())
            {
                if (Frame.Center.Undefined)
                {
                    return true;
                }
            }

            return View.CenterCoordinate.Latitude == Frame.Center.Latitude && View.CenterCoordinate.Longitude == Frame.Center.Longitude;
        }

        /// <summary>
        /// Diffs frame items against existing annotations. Every known annotation starts as a
        /// removal candidate, and each item still present strikes itself off. Unknown items get a
        /// new annotation. Leftovers are removed and disposed, and new annotations are added in one
        /// batch. A repeated item gets only one annotation, since its second occurrence finds the
        /// key.
        /// </summary>
        void UpdateMapItems()
        {
            // Cleared first, so a timer callback still pending finds the flag false and skips a
            // second refresh.
            _refreshSheduled = false;

            if (!IsBinded)
            {
                return;
            }

            if (_annotations == null)
            {
                _annotations = new Dictionary<object, MKAnnotation>();
            }

            if (Frame.Items == null)
            {
                // Null Items with nothing on the map returns early; otherwise every annotation is
                // removed and disposed.
                if (_annotations.Count == 0)
                {
                    return;
                }
                View.RemoveAnnotations(_annotations.Values.ToArray());
                foreach (var item in _annotations.Values)
                {
                    item.Dispose();
                }
                _annotations.Clear();
            }
            else
            {
                var newAnnotations = new List<MKAnnotation>();

                var itemsToRemove = new Dictionary<object, MKAnnotation>(_annotations);
                foreach (var item in Frame.Items)
                {
                    if (_annotations.ContainsKey(item))
                    {
                        itemsToRemove.Remove(item);
                        continue;
                    }

                    var annotation = CreateAnnotation(item);

                    // An item the adapter cannot map is not recorded, so it is tried again on the
                    // next refresh.
                    if (annotation == null)
                    {
                        continue;
                    }

                    _annotations.Add(item, annotation);
                    newAnnotations.Add(annotation);
                }

                if (itemsToRemove.Count > 0)
                {
                    View.RemoveAnnotations(itemsToRemove.Values.ToArray());

                    foreach (var item in itemsToRemove.Keys)
                    {
                        var annotation = _annotations[item];
                        _annotations.Remove(item);
                        annotation.Dispose();
                    }
                }

                if (newAnnotations.Count > 0)
                {
                    View.AddAnnotations(newAnnotations.ToArray());
                }
            }
        }

        /// <summary>
        /// Returns null when no adapter is attached, which makes UpdateMapItems skip the item.
        /// </summary>
        MKAnnotation CreateAnnotation(object item)
        {
            var adapter = Frame.As<IMapFrameToMKMapViewAdapter>();

            if (adapter == null)
            {
                return null;
            }

            return adapter.CreateAnnotation(item);
        }

        /// <summary>
        /// Debounces collection changes. The first change schedules a full refresh after a delay of
        /// 10, and later changes before it runs are ignored, because the refresh rereads all of
        /// Items anyway.
        /// </summary>
        void OnFrameItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (_refreshSheduled)
            {
                return;
            }

            _refreshSheduled = true;

            Timer.Main.SheduleAction(() =>
            {
                // False here when UpdateMapItems already ran, for example after Items was
                // replaced, so the scheduled refresh is skipped.
                if (_refreshSheduled)
                {
                    UpdateMapItems();
                }
            }, 10);
        }

    }

    /// <summary>
    /// Maps Value into the 0 to 1 range as (Value - MinValue) / (MaxValue - MinValue). With min 0,
    /// max 200 and value 50, that gives 0.25. The first update is not animated; later ones are.
    /// </summary>
    internal class ProgressBarFrameWithUIProgressViewBinder : BindingController<UIProgressView, IProgressBarFrame> 
	{
		protected override void Bind()
		{
            View.SetProgress((float)((Frame.Value - Frame.MinValue) / (Frame.MaxValue - Frame.MinValue)), false);

            Frame.PropertyChanged += OnFramePropertyChanged;
		}

		protected override void Unbind()
		{
            Frame.PropertyChanged -= OnFramePropertyChanged;

			base.Unbind();
		}

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IProgressBarFrame.Value):
                case nameof(IProgressBarFrame.MaxValue):
                case nameof(IProgressBarFrame.MinValue):
                    View.SetProgress((float)((Frame.Value - Frame.MinValue) / (Frame.MaxValue - Frame.MinValue)), true);
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps the spinner running while the frame is visible in the Normal state, and rechecks only
    /// when the State property changes.
    /// </summary>
    internal class ProgressBarFrameWithUIActivityIndicatorViewBinder : BindingController<UIActivityIndicatorView, IProgressBarFrame> 
	{
		protected override void Bind()
		{
            UpdateAnimation();

            Frame.PropertyChanged += OnFramePropertyChanged;
		}

		protected override void Unbind()
		{
            Frame.PropertyChanged -= OnFramePropertyChanged;

			base.Unbind();
		}

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "State")
            {
                UpdateAnimation();
            }
        }

        void UpdateAnimation()
        {
            // Each branch also checks IsAnimating, so Start and Stop are called only when the
            // spinner's state actually changes.
            if (Frame.IsVisible(FrameState.Normal) && !View.IsAnimating)
            {
                View.StartAnimating();
            }
            if (!Frame.IsVisible(FrameState.Normal) && View.IsAnimating)
            {
                View.StopAnimating();
            }
        }
    }

    /// <summary>
    /// Inserts one segment per item, once, in Bind; later changes to Items are not shown. The
    /// foreach casts every item to string, so a non-string item throws. The selected index is
    /// synced both ways.
    /// </summary>
    internal class RadioGroupFrameWithUISegmentedControlBinder : BindingController<UISegmentedControl, IRadioGroupFrame> 
	{
		protected override void Bind()
		{
            var index = 0;
            foreach (string item in Frame.Items)
            {
                View.InsertSegment(item, index, false);

                ++index;
            }

            Frame.PropertyChanged += OnFramePropertyChanged;
            UpdateSelectedSegment();

            View.ValueChanged += OnViewValueChanged;
		}

		protected override void Unbind()
		{
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.ValueChanged -= OnViewValueChanged;

			base.Unbind();
		}

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "SelectedItemIndex")
            {
                UpdateSelectedSegment();
            }
        }

        void UpdateSelectedSegment()
        {
            // The early return ends the round trip when a user tap writes SelectedItemIndex and
            // the frame reports the change back.
            if (View.SelectedSegment == Frame.SelectedItemIndex)
            {
                return;
            }

            // Any negative index is normalized to -1, which UISegmentedControl uses for no
            // selection.
            if (Frame.SelectedItemIndex < 0)
            {
                Frame.SelectedItemIndex = -1;
            }

            View.SelectedSegment = Frame.SelectedItemIndex;
        }

        private void OnViewValueChanged(object sender, EventArgs e)
        {
            Frame.SelectedItemIndex = (int)View.SelectedSegment;
        }
    }

    /// <summary>
    /// A string frame raises no changes, so this is a one-time copy and NeedUnbind is false. With a
    /// mutable attributed string, the characters across the full range are replaced, so the new
    /// text takes the attributes of the first replaced character. A null Frame becomes an empty
    /// string in that branch.
    /// </summary>
    internal class StringWithUILabelBinder : BindingController<UILabel, string>
    {
        protected override bool NeedUnbind
        {
            get
            {
                return false;
            }
        }

		protected override void Bind()
		{
            if (View.AttributedText != null && View.AttributedText is NSMutableAttributedString)
            {
                (View.AttributedText as NSMutableAttributedString).Replace(new NSRange(0, View.AttributedText.Length), Frame ?? string.Empty);
            }
            else
            {
                View.Text = Frame;
            }
        }
    }

    /// <summary>
    /// Syncs a UITextField with a text editor frame. The frame's Active flag is tied to
    /// first-responder status. The field shows Text while active and DisplayText otherwise, and
    /// MaxLength is enforced on typing.
    /// </summary>
    internal class TextEditorFrameWithUITextFieldBinder : BindingController<UITextField, ITextEditorFrame> 
	{
        UITextFieldChange _changeHandler;

		protected override void Bind()
		{
            // Active state is set before the text, because UpdateText chooses between Text and
            // DisplayText based on Active.
            InitialUpdateActiveState();

            Frame.PropertyChanged += OnFramePropertyChanged;

            UpdateText();

            if (Frame.Hint != null)
            {
                UpdateHint();
            }

            // The field's existing delegate is kept, so OnChangeCharacter can consult it first and
            // Unbind can restore it.
            _changeHandler = View.ShouldChangeCharacters;
            View.ShouldChangeCharacters = OnChangeCharacter;

            View.EditingChanged += OnViewTextChanged;
            View.EditingDidBegin += OnEditingDidBegin;
            View.EditingDidEnd += OnEditingDidEnd;
        }

		protected override void Unbind()
		{
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.EditingDidBegin -= OnEditingDidBegin;
            View.EditingDidEnd -= OnEditingDidEnd;

            View.EditingChanged -= OnViewTextChanged;

            View.ShouldChangeCharacters = _changeHandler;
            _changeHandler = null;

            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(ITextEditorFrame.Text):
                    UpdateText();
                    break;
                case nameof(ITextEditorFrame.Hint):
                    UpdateHint();
                    break;
                case nameof(ITextEditorFrame.Active):
                    // Focus is updated before the text, so the field switches between the raw and
                    // display text whenever activity changes.
                    UpdateViewFirstResponder();
                    UpdateText();
                    break;
                case nameof(ITextEditorFrame.DisplayText):
                    UpdateText();
                    break;
            }
        }

        void OnViewTextChanged(object sender, EventArgs e)
        {
            // Writing Text raises a frame change that calls UpdateText, which skips the write when
            // the text already matches.
            Frame.Text = View.Text;
        }

        /// <summary>
        /// A null Text or DisplayText shows as an empty string. The view is written only when the
        /// text differs.
        /// </summary>
        void UpdateText()
        {
            if (Frame.Active)
            {
                var text = Frame.Text ?? string.Empty;

                if (View.Text != text)
                {
                    View.Text = text;
                }
            }
            else
            {
                var text = Frame.DisplayText ?? string.Empty;

                if (View.Text != text)
                {
                    View.Text = text;
                }
            }
        }

        void UpdateHint()
        {
            View.Placeholder = Frame.Hint;
        }

        /// <summary>
        /// Only acts when the frame is active and the field is not first responder. A field that is
        /// first responder while the frame is inactive is left alone.
        /// </summary>
        void InitialUpdateActiveState()
        {
            if (Frame.Active != View.IsFirstResponder)
            {
                if (Frame.Active)
                {
                    if (!View.IsFirstResponder)
                    {
                        View.BecomeFirstResponder();
                    }
                    else
                    {
                        Frame.Active = true;
                    }
                }
            }
        }

        void UpdateViewFirstResponder()
        {
            if (Frame.Active == View.IsFirstResponder)
                return;

            if (Frame.Active)
            {
                if (!View.IsFirstResponder)
                {
                    View.BecomeFirstResponder();
                }
            }
            else
            {
                if (View.IsFirstResponder)
                {
                    // EndEditing(true) forces the field to resign even if it would refuse.
                    View.EndEditing(true);
                }
            }
        }

        void OnEditingDidBegin(object sender, EventArgs e)
        {
            // Setting Active raises a frame change. UpdateViewFirstResponder then finds the states
            // already equal, and UpdateText switches the field to the raw Text.
            Frame.Active = true;
        }

        void OnEditingDidEnd(object sender, EventArgs e)
        {
            Frame.Active = false;
        }

        /// <summary>
        /// A prior delegate that rejects the edit wins. MaxLength of zero or less means no limit.
        /// Otherwise the resulting length is current minus replaced plus inserted: with 8
        /// characters, a limit of 10, and 2 selected characters replaced by 3, the result is 8 - 2
        /// + 3 = 9, so the edit is allowed.
        /// </summary>
        private bool OnChangeCharacter(UITextField textField, NSRange range, string replacementString)
        {
            if (_changeHandler != null)
            {
                if (!_changeHandler(textField, range, replacementString))
                {
                    return false;
                }
            }

            if (Frame.MaxLength <= 0)
            {
                return true;
            }

            return (nint)textField.Text.Length - range.Length + (nint)replacementString.Length <= (nint)Frame.MaxLength;
        }
    }

    internal class TextFrameWithUILabelBinder : BindingController<UILabel, ITextFrame> 
	{
		protected override void Bind()
		{
            UpdateText();

            Frame.PropertyChanged += OnFramePropertyChanged;
		}

		protected override void Unbind()
		{
            Frame.PropertyChanged -= OnFramePropertyChanged;

			base.Unbind();
		}

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ITextFrame.Text))
            {
                UpdateText();
            }
        }

        void UpdateText()
        {
            View.Text = Frame.Text;
        }

    }

    /// <summary>
    /// MapKit annotation for a push pin frame. The coordinate is copied from the pin's Location
    /// when constructed and changes only through SetCoordinate, while Title and Subtitle are read
    /// live from the pin each time.
    /// </summary>
    public class SolmeTixMKAnnotation : MKAnnotation
    {
        CLLocationCoordinate2D _coordinate;

        public IPushPinFrame PushPin { get; private set; }

        public override CLLocationCoordinate2D Coordinate
        {
            get
            {
                return _coordinate;
            }
        }

        public override string Title
        {
            get
            {
                return PushPin.Title;
            }
        }

        public override string Subtitle
        {
            get
            {
                return PushPin.Text;
            }
        }

        public SolmeTixMKAnnotation(IPushPinFrame pushPin)
        {
            PushPin = pushPin;
            _coordinate = new CLLocationCoordinate2D(pushPin.Location.Latitude, pushPin.Location.Longitude);
        }

        public override void SetCoordinate(CLLocationCoordinate2D value)
        {
            // The cached coordinate is updated along with the base, so the Coordinate getter
            // reports the new position.
            _coordinate = value;
            base.SetCoordinate(value);
        }
    }

    /// <summary>
    /// Loads the frame's Text into the web view as HTML with no base URL, and reloads the whole
    /// page on every Text change.
    /// </summary>
    internal class TextFrameWithUIWebViewBinder : BindingController<UIWebView, ITextFrame>
    {
        protected override void Bind()
        {
            UpdateContent();

            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;

            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ITextFrame.Text))
            {
                UpdateContent();
            }
        }

        void UpdateContent()
        {
            View.LoadHtmlString(Frame.Text, null);
        }
    }

    /// <summary>
    /// One-time load of a string as HTML; a plain string raises no changes, so nothing is unbound.
    /// </summary>
    internal class StringWithUIWebViewBinder : BindingController<UIWebView, string> 
	{
        protected override bool NeedUnbind
        {
            get
            {
                return false;
            }
        }

        protected override void Bind()
        {
            View.LoadHtmlString(Frame, null);
        }
    }
}
