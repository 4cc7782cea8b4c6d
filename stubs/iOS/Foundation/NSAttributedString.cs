// Stand-in for the iOS SDK (Foundation): attributed strings, their mutable forms and the HTML importer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using UIKit;

namespace Foundation
{
	public delegate void NSAttributedRangeCallback(NSObject value, NSRange range, ref bool stop);

	[Flags]
	public enum NSAttributedStringEnumeration : ulong
	{
		None = 0,
		Reverse = 1 << 1,
		LongestEffectiveRangeNotRequired = 1 << 20,
	}

	public enum NSDocumentType
	{
		Unknown = -1,
		PlainText,
		HTML = 3,
	}

	public class NSAttributedStringDocumentAttributes
	{
		public NSDocumentType DocumentType { get; set; } = NSDocumentType.Unknown;
	}

	/// <summary>
	/// Text plus one attribute dictionary per character. Dictionaries are shared between characters
	/// and never changed in place; a change puts new dictionaries in.
	/// </summary>
	public class NSAttributedString : NSObject
	{
		static readonly Dictionary<string, NSObject> NoAttributes = new Dictionary<string, NSObject>();

		private protected string _text = string.Empty;
		private protected List<Dictionary<string, NSObject>> _attributes = new List<Dictionary<string, NSObject>>();

		public NSAttributedString()
		{
		}

		public NSAttributedString(string str)
		{
			_text = str;
			_attributes.AddRange(Enumerable.Repeat(NoAttributes, str.Length));
		}

		/// <summary>
		/// Imports HTML (a Times New Roman 12 font per run, bold inside b/strong/h1-h6/th, italic inside
		/// i/em/cite) or else plain text (Helvetica 12). The data is UTF-16 after a byte order mark,
		/// else UTF-8; data that is not valid text sets error and gives an empty string.
		/// </summary>
		public NSAttributedString(NSData data, NSAttributedStringDocumentAttributes options, ref NSError error)
		{
			string source;
			try
			{
				source = Decode(data.ToArray());
			}
			catch (DecoderFallbackException e)
			{
				error = new NSError("The file couldn't be opened because it isn't in the correct format.", "The data is not valid text: " + e.Message);
				return;
			}
			error = null;
			if (options.DocumentType == NSDocumentType.HTML)
				new HtmlImporter(this).Import(source);
			else
				Append(source, FontAttributes(UIFont.FromDescriptor(new UIFontDescriptor("Helvetica", 0), 12)));
		}

		public nint Length => _text.Length;

		public string Value => _text;

		public override string ToString() => _text;

		public override NSObject MutableCopy() => new NSMutableAttributedString(this);

		/// <summary>Calls back once per stretch of characters with the same value for the attribute
		/// (null where it is not set). The stretches are found first, so the callback may change
		/// the string.</summary>
		public void EnumerateAttribute(NSString attributeName, NSRange inRange, NSAttributedStringEnumeration options, NSAttributedRangeCallback callback)
		{
			var runs = new List<(NSObject Value, NSRange Range)>();
			var end = (int)(inRange.Location + inRange.Length);
			for (var i = (int)inRange.Location; i < end;)
			{
				var start = i;
				var value = AttributeAt(i, attributeName);
				while (++i < end && Equals(AttributeAt(i, attributeName), value))
				{
				}
				runs.Add((value, new NSRange(start, i - start)));
			}
			if (options.HasFlag(NSAttributedStringEnumeration.Reverse))
				runs.Reverse();
			var stop = false;
			foreach (var run in runs)
			{
				callback(run.Value, run.Range, ref stop);
				if (stop)
					break;
			}
		}

		NSObject AttributeAt(int index, string name) => _attributes[index].TryGetValue(name, out var value) ? value : null;

		private protected void CopyFrom(NSAttributedString other)
		{
			_text = other._text;
			_attributes = new List<Dictionary<string, NSObject>>(other._attributes);
		}

		void Append(string s, Dictionary<string, NSObject> attributes)
		{
			_text += s;
			_attributes.AddRange(Enumerable.Repeat(attributes, s.Length));
		}

		static Dictionary<string, NSObject> FontAttributes(UIFont font)
			=> new Dictionary<string, NSObject> { [UIStringAttributeKey.Font] = font };

		static string Decode(byte[] bytes)
		{
			if (bytes.Length >= 2 && (bytes[0] == 0xFF && bytes[1] == 0xFE || bytes[0] == 0xFE && bytes[1] == 0xFF))
				return new UnicodeEncoding(bytes[0] == 0xFE, false, true).GetString(bytes, 2, bytes.Length - 2);
			return new UTF8Encoding(false, true).GetString(bytes).TrimStart('\uFEFF');
		}

		/// <summary>Walks the parsed body and appends its text the way a browser shows it, simplified:
		/// whitespace collapses outside pre, block elements and br start new lines.</summary>
		sealed class HtmlImporter
		{
			static readonly HashSet<string> Blocks = new HashSet<string>
			{
				"address", "article", "aside", "blockquote", "dd", "div", "dl", "dt", "fieldset", "figure", "footer",
				"form", "h1", "h2", "h3", "h4", "h5", "h6", "header", "hr", "li", "main", "nav", "ol", "p", "pre",
				"section", "table", "tr", "ul",
			};
			static readonly HashSet<string> Hidden = new HashSet<string> { "head", "script", "style", "template", "title" };
			static readonly HashSet<string> Bold = new HashSet<string> { "b", "strong", "h1", "h2", "h3", "h4", "h5", "h6", "th" };
			static readonly HashSet<string> Italic = new HashSet<string> { "i", "em", "cite" };

			readonly NSAttributedString _target;
			readonly Dictionary<string, NSObject>[] _fonts = new Dictionary<string, NSObject>[4];

			public HtmlImporter(NSAttributedString target)
			{
				_target = target;
			}

			public void Import(string html)
			{
				var document = new HtmlParser().ParseDocument(html);
				Walk(document.Body, false, false, false);
				TrimEnd();
			}

			void Walk(INode node, bool bold, bool italic, bool pre)
			{
				foreach (var child in node.ChildNodes)
				{
					if (child is IText text)
						AppendText(text.Data, Font(bold, italic), pre);
					else if (child is IElement element && !Hidden.Contains(element.LocalName))
					{
						var name = element.LocalName;
						if (name == "br")
						{
							TrimEnd(' ');
							_target.Append("\n", Font(bold, italic));
							continue;
						}
						var block = Blocks.Contains(name);
						if (block)
							LineBreak(Font(bold, italic));
						Walk(element, bold || Bold.Contains(name), italic || Italic.Contains(name), pre || name == "pre");
						if (block)
							LineBreak(Font(bold, italic));
					}
				}
			}

			void AppendText(string s, Dictionary<string, NSObject> font, bool pre)
			{
				if (pre)
				{
					_target.Append(s.Replace("\r\n", "\n"), font);
					return;
				}
				var collapsed = new StringBuilder();
				var text = _target._text;
				var last = text.Length > 0 ? text[^1] : '\n';
				foreach (var c in s)
				{
					if (!char.IsWhiteSpace(c))
						collapsed.Append(c);
					else if (last != ' ' && last != '\n')
						collapsed.Append(' ');
					last = collapsed.Length > 0 ? collapsed[^1] : last;
				}
				_target.Append(collapsed.ToString(), font);
			}

			void LineBreak(Dictionary<string, NSObject> font)
			{
				TrimEnd(' ');
				if (_target._text.Length > 0 && _target._text[^1] != '\n')
					_target.Append("\n", font);
			}

			void TrimEnd(params char[] chars)
			{
				var text = _target._text;
				var length = chars.Length == 0 ? text.TrimEnd().Length : text.TrimEnd(chars).Length;
				_target._text = text.Substring(0, length);
				_target._attributes.RemoveRange(length, text.Length - length);
			}

			Dictionary<string, NSObject> Font(bool bold, bool italic)
			{
				var index = (bold ? 1 : 0) + (italic ? 2 : 0);
				var traits = (bold ? UIFontDescriptorSymbolicTraits.Bold : 0) | (italic ? UIFontDescriptorSymbolicTraits.Italic : 0);
				return _fonts[index] ??= FontAttributes(UIFont.FromDescriptor(new UIFontDescriptor("Times New Roman", traits), 12));
			}
		}
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		NSMutableString _mutableString;

		public NSMutableAttributedString()
		{
		}

		public NSMutableAttributedString(string str) : base(str)
		{
		}

		public NSMutableAttributedString(NSAttributedString other)
		{
			CopyFrom(other);
		}

		/// <summary>The characters as a mutable string; changing it changes this string.</summary>
		public NSMutableString MutableString => _mutableString ??= new NSMutableString(this);

		/// <summary>Sets (or replaces) the attribute over the range.</summary>
		public void AddAttribute(NSString attributeName, NSObject value, NSRange range)
		{
			var updated = new Dictionary<Dictionary<string, NSObject>, Dictionary<string, NSObject>>();
			for (var i = (int)range.Location; i < range.Location + range.Length; i++)
			{
				if (!updated.TryGetValue(_attributes[i], out var attributes))
					updated[_attributes[i]] = attributes = new Dictionary<string, NSObject>(_attributes[i]) { [attributeName] = value };
				_attributes[i] = attributes;
			}
		}

		/// <summary>The new characters take the attributes of the first replaced character; for an
		/// empty range, those of the character before it, or else after it.</summary>
		public void Replace(NSRange range, string newValue)
		{
			int location = (int)range.Location, length = (int)range.Length;
			var attributes = _attributes.Count == 0 ? new Dictionary<string, NSObject>()
				: _attributes[length > 0 || location == 0 ? location : location - 1];
			_text = _text.Remove(location, length).Insert(location, newValue);
			_attributes.RemoveRange(location, length);
			_attributes.InsertRange(location, Enumerable.Repeat(attributes, newValue.Length));
			_mutableString?.Assign(_text);
		}
	}

	public class NSMutableString : NSString
	{
		readonly NSMutableAttributedString _owner;

		public NSMutableString(string s) : base(s)
		{
		}

		internal NSMutableString(NSMutableAttributedString owner) : base(owner.Value)
		{
			_owner = owner;
		}

		public void SetString(NSString s)
		{
			if (_owner != null)
				_owner.Replace(new NSRange(0, _owner.Length), s);
			else
				_value = s;
		}

		internal void Assign(string s) => _value = s;
	}
}
