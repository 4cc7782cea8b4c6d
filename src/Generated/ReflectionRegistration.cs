/*
 * At module load, registers a fixed list of binder and store types from the SolmeTix.iOS assembly
 * with ReflectionTypes, looking each one up by its assembly-qualified name. The runtime calls
 * Initialize once, before other code in this module runs, so registration is finished before
 * anything here can use ReflectionTypes. A separate attribute keeps one method, GetItemPosition,
 * for the trimmer. Adding a type means adding one Register line whose string matches that type's
 * declaring namespace and name exactly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace SolmeTix.Generated
{
    internal static class ReflectionRegistration
    {
        /// <summary>
        /// DynamicDependency keeps ListFrameWithUIStackViewBinder.GetItemPosition whenever
        /// Initialize is kept, so that member survives trimming even though nothing here calls it;
        /// registering the type below does not by itself name that member. ModuleInitializer
        /// requires a static, parameterless, void, non-generic method, which Initialize is.
        /// </summary>
        [DynamicDependency(nameof(SolmeTix.ListFrameWithUIStackViewBinder.GetItemPosition), @"SolmeTix.ListFrameWithUIStackViewBinder", @"SolmeTix.iOS")]
        [ModuleInitializer]
        internal static void Initialize()
        {
            // Lookups pass throwOnError, so a renamed or removed type fails at startup instead of
            // at first bind. Each name must include the assembly, here SolmeTix.iOS, or Type.GetType
            // searches only the calling assembly and core library.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.Base64ImageFrameWithUIImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            // The null-forgiving operator only quiets the nullable warning: with throwOnError
            // true, Type.GetType throws for an unresolved name rather than returning null, so
            // Register never receives null from these lookups.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.ByteArrayImageFrameWithUIImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.CheckBoxFrameWithUIButtonBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.CheckBoxFrameWithUISwitchBinder, SolmeTix.iOS", throwOnError: true)!);
            // The command binders follow: the bar-button and control ones live under
            // SolmeTix.Presentation.Bindings and the image-view one directly under SolmeTix, so
            // each string follows its own type's namespace.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.CommandFrameWithUIBarButtonBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.CommandFrameWithUIControlBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.CommandFrameWithImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            // DateTimeFrameWithUITextFieldBinder resolves under the plain SolmeTix namespace,
            // while its UIDatePicker counterpart registered further down uses
            // SolmeTix.Presentation.Bindings; the two prefixes are not interchangeable.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.DateTimeFrameWithUITextFieldBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.FrameWithUIControlBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.FrameWithUIViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.IndicatorFrameWithUIActivityIndicatorBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.ItemWithUICollectionViewCellBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.ItemWithUITableViewCellBinder, SolmeTix.iOS", throwOnError: true)!);
            // Of the three list binders, the collection-view and stack-view ones resolve under
            // SolmeTix and the table-view one under SolmeTix.Presentation.Bindings.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ListFrameWithUICollectionViewBinder, SolmeTix.iOS", throwOnError: true)!);
            // This is the type whose GetItemPosition member the DynamicDependency attribute on
            // Initialize keeps.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.ListFrameWithUIStackViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.ListFrameWithUITableViewBinder, SolmeTix.iOS", throwOnError: true)!);
            // NSUserDefaultsAppKeyValueStore is not a binder but is registered through the same
            // call, so this list is not limited to binders.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.NSUserDefaultsAppKeyValueStore, SolmeTix.iOS", throwOnError: true)!);
            // Types under SolmeTix.Presentation.Bindings need their full namespace here; the short
            // SolmeTix prefix used by the others would not resolve them.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.CommonDataLoadingErrorPanelBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.DateTimeFrameWithUIDatePickerBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.HtmlFormatedTextFrameWithUILabelBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.HtmlFormatedTextFrameWithUITextViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.MapFrameUserLocationBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.MapFrameWithMKMapViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.UITextFieldWithSelectorFrameBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.ProgressBarFrameWithUIActivityIndicatorViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.ProgressBarFrameWithUIProgressViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.RadioGroupFrameWithUISegmentedControlBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.Presentation.Bindings.RefreshableFrameWithUIRefreshControlBinder, SolmeTix.iOS", throwOnError: true)!);
            // From here to the end every name uses the short SolmeTix prefix; the TextFrame,
            // Unbindable and UriImage binders shown in this program are declared in namespace
            // SolmeTix itself, which is why that prefix resolves for them.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.StringWithUIImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.StringWithUILabelBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.StringWithWKWebViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextEditorFrameWithUISearchBarBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextEditorFrameWithUITextFieldBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextEditorFrameWithUITextFieldDataPickerBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextEditorFrameWithUITextViewBinder, SolmeTix.iOS", throwOnError: true)!);
            // These four match the TextFrame binders for UIButton, UILabel, UITextView and
            // WKWebView, each a BindingController over an ITextFrame.
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextFrameWithUIButtonBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextFrameWithUILabelBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextFrameWithUITextViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.TextFrameWithWKWebViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.UnbindableViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.UriImageFrameWithUIImageViewBinder, SolmeTix.iOS", throwOnError: true)!);
            global::SolmeTix.Trimming.ReflectionTypes.Register(Type.GetType(@"SolmeTix.WebFrameWithWKWebViewBinder, SolmeTix.iOS", throwOnError: true)!);
        }
    }
}
