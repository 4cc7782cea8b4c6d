using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace SolmeTix.Generated
{
    /// <summary>
    /// Registers the binder and store types by name at module load so they stay resolvable by
    /// reflection after trimming.
    /// </summary>
    internal static class ReflectionRegistration
    {
        /// <summary>
        /// Keeps GetItemPosition from being trimmed, since it is reached only by name.
        /// </summary>
        [DynamicDependency(nameof(SolmeTix.ListFrameWithUIStackViewBinder.GetItemPosition), @"SolmeTix.ListFrameWithUIStackViewBinder", @"SolmeTix.iOS")]
        [ModuleInitializer]
        internal static void Initialize()
        {
            // Lookups pass throwOnError, so a renamed or removed type fails at startup instead of
            // at first bind. Each name must include the assembly, here SolmeTix.iOS, or Type.GetType
            // searches only the calling assembly and core library.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Base64ImageFrameWithUIImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ByteArrayImageFrameWithUIImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.CheckBoxFrameWithUIButtonBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.CheckBoxFrameWithUISwitchBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.CommandFrameWithUIBarButtonBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.CommandFrameWithUIControlBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.CommandFrameWithUIViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.DateTimeFrameWithUITextFieldBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.FrameWithUIControlBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.FrameWithUIViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.IndicatorFrameWithUIActivityIndicatorBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ItemWithUICollectionViewCellBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ItemWithUITableViewCellBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ListFrameWithUICollectionViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ListFrameWithUIStackViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ListFrameWithUITableViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.NSUserDefaultsAppKeyValueStore, SolmeTix.iOS", throwOnError: true)!);
            // Types under SolmeTix.Presentation.Bindings need their full namespace here; the short
            // SolmeTix prefix used by the others would not resolve them.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.DateTimeFrameWithUIDatePickerBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.HtmlFormatedTextFrameWithUILabelBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.HtmlFormatedTextFrameWithUITextViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.UITextFieldWithSelectorFrameBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ProgressBarFrameWithUIActivityIndicatorViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ProgressBarFrameWithUIProgressViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.RadioGroupFrameWithUISegmentedControlBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.RefreshableFrameWithUIRefreshControlBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.StringWithUIImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.StringWithUILabelBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.StringWithWKWebViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextEditorFrameWithUISearchBarBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextEditorFrameWithUITextFieldBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextEditorFrameWithUITextFieldDataPickerBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextEditorFrameWithUITextViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextFrameWithUIButtonBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextFrameWithUILabelBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextFrameWithUITextViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextFrameWithWKWebViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.UnbindableViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.UriImageFrameWithUIImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            // A new binder has to be added to this list, or the trimmer may remove it.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.WebFrameWithMKWebViewBinder, SolmeTix.iOS", throwOnError: true)!);
        }
    }
}
