/*
 * Checks how BindFrame pushes a frame's text, HTML or image data into UIKit and WebKit views, and
 * how FrameBinder.Unbind stops later frame changes from reaching them. Each test builds a view and
 * a frame, binds them, changes the frame and asserts on the view. Image tests write PNG files to
 * the temp folder through WriteImage, and Dispose deletes them after each test. Loads that finish
 * later are awaited either with App.WaitUntil or by draining the global dispatch queues and then
 * calling App.Flush. The nested Cache class is an in-memory image cache that one test extends onto
 * a frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CoreFoundation;
using Foundation;
using SolmeTix.Presentation;
using SolmeTix.Presentation.Frames;
using SolmeTix.Presentation.Providers;
using UIKit;
using WebKit;

namespace SolmeTix.iOS.Tests
{
	public class DisplayTests : IDisposable
	{
		// Grey PNGs of 2x1 and 3x2 pixels.
		const string Png2x1 = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAAAAADRSSBWAAAAC0lEQVR42mNgYAAAAAMAASsJTYQAAAAASUVORK5CYII=";
		const string Png3x2 = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAAAAAC4HznGAAAAC0lEQVR42mNggAAAAAgAAST8BHIAAAAASUVORK5CYII=";

		/// <summary>
		/// Holds the paths WriteImage created during the current test, so Dispose deletes exactly
		/// those files.
		/// </summary>
		readonly List<string> _files = new List<string>();

		/// <summary>
		/// xUnit makes a new instance for every Fact, so App.Start runs before each test and
		/// Dispose runs after it.
		/// </summary>
		public DisplayTests() => App.Start();

		public void Dispose() => _files.ForEach(File.Delete);

		/// <summary>
		/// Decodes the base64 PNG into a temp file named by a fresh GUID, so tests never share a
		/// path. It records the path for Dispose and returns the full path that image views are
		/// bound to.
		/// </summary>
		string WriteImage(string base64)
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			File.WriteAllBytes(path, Convert.FromBase64String(base64));
			_files.Add(path);
			return path;
		}

		/// <summary>
		/// Formats the image size as width x height, for example "3x2" for Png3x2. It throws when
		/// the view has no image, so callers wait for an image before calling it.
		/// </summary>
		static string SizeOf(UIImageView view) => $"{view.Image.Size.Width}x{view.Image.Size.Height}";

		/// <summary>
		/// Reads the font over the single character at index and formats its family, point size and
		/// symbolic traits. Traits print as 0 when none are set, or as flag names such as "Italic,
		/// Bold". If the character has no font attribute, font stays null and the format throws.
		/// </summary>
		static string FontAt(NSAttributedString text, int index)
		{
			UIFont font = null;
			// The range is one character long, so the value last assigned is that character's
			// font.
			text.EnumerateAttribute(UIStringAttributeKey.Font, new NSRange(index, 1), NSAttributedStringEnumeration.None,
				(NSObject value, NSRange range, ref bool stop) => font = (UIFont)value);
			return $"{font.FamilyName} {font.PointSize} {font.FontDescriptor.SymbolicTraits}";
		}

		/// <summary>
		/// The dictionary compares byte[] keys by reference. A lookup hits only with the very array
		/// instance that was saved, not an equal copy, and width and height play no part in it.
		/// </summary>
		class Cache : IImageCacheProvider
		{
			public readonly Dictionary<byte[], object> Images = new Dictionary<byte[], object>();

			public bool TryRestoreImage<T>(byte[] key, int width, int height, out T image) where T : class
			{
				// A missing key gives null and false. A stored object of another type would throw
				// on the cast.
				image = Images.TryGetValue(key, out var found) ? (T)found : null;
				return image != null;
			}

			/// <summary>
			/// Replaces any entry already saved under the same array.
			/// </summary>
			public void SaveImage(byte[] key, int width, int height, object image) => Images[key] = image;
		}

		[Fact]
		public void A_label_shows_the_display_text_until_unbound()
		{
			var label = new UILabel();
			var frame = new TextFrame { Text = "Hello" };

			label.BindFrame(frame);
			Assert.Equal("Hello", label.Text);
			// A null text clears the label text, and a later non-null text shows again.
			frame.Text = null;
			Assert.Null(label.Text);
			frame.Text = "Bye";
			Assert.Equal("Bye", label.Text);

			FrameBinder.Unbind(label);
			frame.Text = "Later";
			Assert.Equal("Bye", label.Text);
		}

		[Fact]
		public void A_button_title_follows_the_display_text_and_a_null_keeps_the_title()
		{
			var button = new UIButton();
			button.SetTitle("Old", UIControlState.Normal);
			// The frame starts with no text, so binding leaves the title that was set before it.
			var frame = new TextFrame();

			button.BindFrame(frame);
			Assert.Equal("Old", button.Title(UIControlState.Normal));
			frame.Text = "Go";
			Assert.Equal("Go", button.Title(UIControlState.Normal));
			frame.Text = null;
			Assert.Equal("Go", button.Title(UIControlState.Normal));

			FrameBinder.Unbind(button);
			frame.Text = "Later";
			Assert.Equal("Go", button.Title(UIControlState.Normal));
		}

		[Fact]
		public void A_text_view_shows_the_display_text_until_unbound()
		{
			var textView = new UITextView();
			var frame = new TextFrame { Text = "One" };

			textView.BindFrame(frame);
			Assert.Equal("One", textView.Text);
			frame.Text = "Two";
			Assert.Equal("Two", textView.Text);

			FrameBinder.Unbind(textView);
			frame.Text = "Three";
			Assert.Equal("Two", textView.Text);
		}

		[Fact]
		public void A_web_view_loads_the_frame_text_as_html()
		{
			var web = new WKWebView();
			var frame = new TextFrame { Text = "<title>One</title>" };

			web.BindFrame(frame);
			// The HTML loads asynchronously, so the test waits until the page title taken from the
			// title element appears.
			App.WaitUntil(() => web.Title == "One");
			frame.Text = "<title>Two</title>";
			App.WaitUntil(() => web.Title == "Two");

			FrameBinder.Unbind(web);
			frame.Text = "<title>Three</title>";
			// The change made after Unbind never loads: the last loaded HTML is still the second
			// page.
			Assert.Equal("<title>Two</title>", web.LoadedHtml);
		}

		[Fact]
		public void A_web_view_bound_to_a_string_loads_it_as_html()
		{
			var web = new WKWebView();

			web.BindFrame("<title>Page</title><p>text</p>");

			App.WaitUntil(() => web.Title == "Page");
		}

		[Fact]
		public void A_label_bound_to_a_string_takes_its_characters()
		{
			var plain = new UILabel();
			plain.BindFrame("plain");
			Assert.Equal("plain", plain.Text);

			// Mutable attributed text keeps its font and gets the new characters; null gives empty.
			var styled = new UILabel();
			var text = new NSMutableAttributedString("old");
			text.AddAttribute(UIStringAttributeKey.Font, UIFont.SystemFontOfSize(30), new NSRange(0, 3));
			styled.AttributedText = text;

			styled.BindFrame("newer");
			Assert.Equal("newer", styled.AttributedText.Value);
			// Index 4 lies beyond the three old characters, so this shows that the 30-point font
			// also covers the appended characters.
			Assert.Equal(".SF UI Text 30 0", FontAt(styled.AttributedText, 4));

			// A null leaves an empty attributed string on the label rather than no attributed
			// text.
			styled.BindFrame(null);
			Assert.Equal("", styled.AttributedText.Value);
		}

		[Fact]
		public void An_image_view_bound_to_a_path_loads_the_file_and_null_clears_it()
		{
			var view = new UIImageView();

			view.BindFrame(WriteImage(Png3x2));
			App.WaitUntil(() => view.Image != null);
			Assert.Equal("3x2", SizeOf(view));

			view.BindFrame(null);
			Assert.Null(view.Image);

			// A load still queued when the view is rebound does not reach it.
			NSRunLoop.Main.InvokeOnMainThread(() =>
			{
				// Both binds run in one main-thread call, so the load queued by the first bind is
				// still pending when the second bind, with null, replaces it.
				view.BindFrame(WriteImage(Png2x1));
				view.BindFrame(null);
			});
			// Waits for the background work to finish, then runs App.Flush, so any result posted
			// back from the stale load has had its chance to reach the view before the null check.
			Assert.True(DispatchQueue.WaitForGlobalQueues(TimeSpan.FromSeconds(5)));
			App.Flush();
			Assert.Null(view.Image);
		}

		[Fact]
		public void A_label_shows_html_runs_bold_and_italic_in_its_own_font()
		{
			var label = new UILabel { Font = UIFont.SystemFontOfSize(20) };
			var frame = new HtmlFormatedTextFrame { DisplayText = "plain <b>bold</b> <i>slant</i> <b><i>both</i></b>" };

			label.BindFrame(frame);
			var text = label.AttributedText;
			Assert.Equal("plain bold slant both", text.Value);
			// The value is "plain bold slant both". Index 0 is in "plain", 6 in "bold" (5 letters
			// plus a space), 11 in "slant" and 17 in "both". Each run keeps the label's 20-point
			// font and adds only its traits.
			Assert.Equal(".SF UI Text 20 0", FontAt(text, 0));
			Assert.Equal(".SF UI Text 20 Bold", FontAt(text, 6));
			Assert.Equal(".SF UI Text 20 Italic", FontAt(text, 11));
			Assert.Equal(".SF UI Text 20 Italic, Bold", FontAt(text, 17));

			frame.DisplayText = "<i>new</i>";
			Assert.Equal("new", label.AttributedText.Value);
			Assert.Equal(".SF UI Text 20 Italic", FontAt(label.AttributedText, 0));

			// HTML that cannot be imported leaves the label as it was.
			frame.DisplayText = null;
			Assert.Equal("new", label.AttributedText.Value);

			FrameBinder.Unbind(label);
			frame.DisplayText = "later";
			Assert.Equal("new", label.AttributedText.Value);
		}

		[Fact]
		public void A_text_view_bound_to_html_drops_its_old_text_and_renders_each_change()
		{
			var textView = new UITextView { Text = "old", Font = UIFont.SystemFontOfSize(15) };
			var frame = new HtmlFormatedTextFrame();

			// The old text is cleared before the import, which fails for a null DisplayText.
			textView.BindFrame(frame);
			Assert.Equal("", textView.AttributedText.Value);

			frame.DisplayText = "<p>a <strong>b</strong></p>";
			// The import yields exactly "a b". Index 0 is "a" in the view's 15-point font, and
			// index 2 is "b" from the strong run, which is bold at the same size.
			Assert.Equal("a b", textView.AttributedText.Value);
			Assert.Equal(".SF UI Text 15 0", FontAt(textView.AttributedText, 0));
			Assert.Equal(".SF UI Text 15 Bold", FontAt(textView.AttributedText, 2));

			FrameBinder.Unbind(textView);
			frame.DisplayText = "later";
			Assert.Equal("a b", textView.AttributedText.Value);
		}

		[Fact]
		public void A_uri_image_reloads_after_each_change_and_null_clears_it()
		{
			var view = new UIImageView();
			var first = WriteImage(Png2x1);
			var second = WriteImage(Png3x2);
			var frame = new UriImageFrame { Uri = first };

			view.BindFrame(frame);
			App.WaitUntil(() => view.Image != null);
			Assert.Equal("2x1", SizeOf(view));
			frame.Uri = second;
			App.WaitUntil(() => SizeOf(view) == "3x2");
			// A null Uri clears the image at once, with no waiting.
			frame.Uri = null;
			Assert.Null(view.Image);

			// A load still queued when the view is unbound does not reach it.
			frame.Uri = first;
			App.WaitUntil(() => view.Image != null);
			NSRunLoop.Main.InvokeOnMainThread(() =>
			{
				// The Uri change and the Unbind run in one main-thread call, so the second load is
				// still queued when the view is unbound. After the queues drain, the view still
				// shows the first, 2x1 image.
				frame.Uri = second;
				FrameBinder.Unbind(view);
			});
			Assert.True(DispatchQueue.WaitForGlobalQueues(TimeSpan.FromSeconds(5)));
			App.Flush();
			Assert.Equal("2x1", SizeOf(view));
		}

		[Fact]
		public void A_base64_image_follows_its_source_and_null_gives_an_empty_image()
		{
			var view = new UIImageView();
			var frame = new Base64ImageFrame { Source = Png2x1 };

			view.BindFrame(frame);
			Assert.Equal("2x1", SizeOf(view));
			frame.Source = Png3x2;
			Assert.Equal("3x2", SizeOf(view));
			frame.Source = null;
			// A null source gives an empty image of size 0x0 rather than a null Image, so SizeOf
			// does not throw.
			Assert.Equal("0x0", SizeOf(view));

			FrameBinder.Unbind(view);
			frame.Source = Png2x1;
			Assert.Equal("0x0", SizeOf(view));
		}

		[Fact]
		public void A_byte_array_image_is_decoded_and_unbinding_clears_the_view()
		{
			var view = new UIImageView();
			var frame = new ByteArrayImageFrame { Data = Convert.FromBase64String(Png2x1) };

			view.BindFrame(frame);
			Assert.Equal("2x1", SizeOf(view));
			frame.Data = Convert.FromBase64String(Png3x2);
			Assert.Equal("3x2", SizeOf(view));

			FrameBinder.Unbind(view);
			// Unlike the base64 frame, which keeps its last image, unbinding here sets Image to
			// null.
			Assert.Null(view.Image);
			frame.Data = Convert.FromBase64String(Png2x1);
			Assert.Null(view.Image);
		}

		[Fact]
		public void A_byte_array_image_restores_cached_images_and_saves_decoded_ones()
		{
			var cached = new UIImage();
			var cachedKey = new byte[] { 1, 2, 3 };
			var cache = new Cache();
			cache.Images[cachedKey] = cached;
			// Data is the same array instance that was stored as the cache key, and its three
			// bytes are not a PNG, so the view can only show the cached image.
			var frame = new ByteArrayImageFrame { Data = cachedKey };
			frame.ExtendBy<IImageCacheProvider>(cache);
			var view = new UIImageView();

			view.BindFrame(frame);
			Assert.Same(cached, view.Image);

			var png = Convert.FromBase64String(Png3x2);
			frame.Data = png;
			Assert.Equal("3x2", SizeOf(view));
			// The decoded image is saved under the frame's Data array; png is that same instance,
			// so the reference-keyed lookup finds it.
			Assert.Same(view.Image, cache.Images[png]);
		}
	}
}
