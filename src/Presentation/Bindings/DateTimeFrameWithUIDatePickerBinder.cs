/*
 * Keeps a UIDatePicker and a date-time frame in sync in both directions. Bind attaches the frame
 * and picker handlers and then pushes every frame property into the picker. After that, each frame
 * property change updates only its own picker setting. A date the user picks is written back to
 * Frame.SelectedDate while _blockTimeUpdate is set, so the change notification for that write does
 * not push the value back into the picker. Editing begin and end set the frame's Active flag, and
 * Unbind detaches exactly the handlers Bind attached.
 */
using SolmeTix;
using SolmeTix.Helpers;
using Foundation;
using System;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public class DateTimeFrameWithUIDatePickerBinder                                              
        : BindingController<UIDatePicker, IDateTimeFrame>                                             
    {
        /// <summary>
        /// True only while OnValueChanged writes the picked date into the frame. UpdateDate checks
        /// it so the picker is not reset to the value it just produced.
        /// </summary>
        private volatile bool _blockTimeUpdate = false;
        protected override void Bind()
        {
            Frame.PropertyChanged     += OnPropertyChanged;
            View.ValueChanged         += OnValueChanged;
            View.EditingDidBegin      += OnEditingDidBegin;
            View.EditingDidEnd        += OnEditingDidEnd; 
            UpdateMinDate();
            UpdateMaxDate();
            // The initial date is set without animation. Later SelectedDate changes animate.
            UpdateDate(false);
            UpdateInterval();
            UpdateTimeZone();
            UpdateMode();
            UpdateStyle();
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            _blockTimeUpdate = true;
            DateTime? selectedDate = (DateTime) View.Date;
            // A frame in the local zone, or with no zone (the system zone), gets the value
            // converted to local time; any other zone keeps the value as it came from NSDate.
            Frame.SelectedDate = Frame.TimeZone == null || Frame.TimeZone == TimeZoneInfo.Local 
                ? selectedDate?.ToLocalTime() 
                : selectedDate;
            // Cleared after the write so that later frame changes reach the picker again.
            _blockTimeUpdate = false;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged           -= OnPropertyChanged;
            View.ValueChanged               -= OnValueChanged;
            View.EditingDidBegin            -= OnEditingDidBegin;
            View.EditingDidEnd              -= OnEditingDidEnd;
            base.Unbind();
        }
        
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
           // Each property name is checked on its own, and a name matches at most one branch.
           if(e.PropertyName == nameof(IDateTimeFrame.SelectedDate))     UpdateDate(true);
           if(e.PropertyName == nameof(IDateTimeFrame.MinDate))          UpdateMinDate();
           if(e.PropertyName == nameof(IDateTimeFrame.MaxDate))          UpdateMaxDate();
           if(e.PropertyName == nameof(IDateTimeFrame.MinuteInterval))   UpdateInterval();
           if(e.PropertyName == nameof(IDateTimeFrame.TimeZone))         UpdateTimeZone();
           if(e.PropertyName == nameof(IDateTimeFrame.Mode))             UpdateMode();
           if(e.PropertyName == nameof(IDateTimeFrame.Style))            UpdateStyle();
        }

        private void UpdateMode()
        {
            switch (Frame.Mode)
            {
                case DateInputMode.Date: View.Mode = UIDatePickerMode.Date; break;
                case DateInputMode.Time: View.Mode = UIDatePickerMode.Time; break;
                case DateInputMode.DateTime: View.Mode = UIDatePickerMode.Date; break;
                case DateInputMode.DateAndTime: View.Mode = UIDatePickerMode.DateAndTime; break;
                // Any mode not listed falls back to date and time.
                default: View.Mode = UIDatePickerMode.DateAndTime; break;
            }
        }

        private void UpdateStyle()
        {
            // Picker styles are only applied on iOS 14 and later. On older systems the picker
            // keeps its own style.
            if (UIDevice.CurrentDevice.CheckSystemVersion(14, 0))
            {
                switch (Frame.Style)
                {
                    case DateInputStyle.Spinner: View.PreferredDatePickerStyle = UIDatePickerStyle.Wheels; break;
                    case DateInputStyle.Inline: View.PreferredDatePickerStyle = UIDatePickerStyle.Inline; break;
                    case DateInputStyle.Compact: View.PreferredDatePickerStyle = UIDatePickerStyle.Compact; break;
                    default: View.PreferredDatePickerStyle = UIDatePickerStyle.Automatic; break;
                }
            }
        }

        private void UpdateTimeZone()
        {
#pragma warning disable 618
            var timeZone = Frame.TimeZone;
            if (timeZone == null)
            {
                // A null frame zone means the system default zone.
                View.TimeZone = NSTimeZone.DefaultTimeZone;
                return;
            }
            View.TimeZone = ConvertTimeZone(timeZone);
#pragma warning restore 618
        }

        private NSTimeZone ConvertTimeZone(TimeZoneInfo tz)
        {
            // The NSTimeZone is looked up by the TimeZoneInfo identifier string.
            return new NSTimeZone(tz.Id);
        }

        private void UpdateInterval()
        {
            View.MinuteInterval = Frame.MinuteInterval;
        }

        private void UpdateDate(bool animated)
        {
            // Skipped while OnValueChanged is writing back, which keeps the picker from being set
            // to its own value.
            if (!_blockTimeUpdate)
                View.SetDate(ToNSDate(Frame.SelectedDate, NSDate.Now), animated);
        }

        private void UpdateMinDate()
        {
            View.MinimumDate = ToNSDate(Frame.MinDate, NSDate.DistantPast);
        }
        
        private void UpdateMaxDate()
        {
            View.MaximumDate = ToNSDate(Frame.MaxDate, NSDate.DistantFuture);
        }

        private NSDate ToNSDate(DateTime? date, NSDate defaultValue)
        {
            // Null falls back to the given default: now for the selection, and DistantPast or
            // DistantFuture for the bounds, so a null bound puts no limit on the picker.
            if (!date.HasValue) return defaultValue;
            // NSDate counts seconds from 2001-01-01 00:00 UTC. For example, 2001-01-02 00:00 UTC
            // gives 86400 seconds. ToUniversalTime treats an Unspecified DateTime as local time.
            var referenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return NSDate.FromTimeIntervalSinceReferenceDate((date.Value.ToUniversalTime() - referenceDate).TotalSeconds);
        }
        
        private void OnEditingDidBegin(object sender, EventArgs e)
        {
            ((IEditorFrame) Frame).Active = true;
        }

        private void OnEditingDidEnd(object sender, EventArgs e)
        {
            ((IEditorFrame) Frame).Active = false;
        }
    }
}
