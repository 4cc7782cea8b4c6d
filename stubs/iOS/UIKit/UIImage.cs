// Stand-in for the iOS SDK (UIKit): images, decoded with StbImageSharp.
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using StbImageSharp;

namespace UIKit
{
	public class UIImage : NSObject
	{
		/// <summary>An empty image (zero size).</summary>
		public UIImage()
		{
		}

		UIImage(ImageResult image)
		{
			Size = new CGSize(image.Width, image.Height);
		}

		/// <summary>The decoded size in pixels (scale 1).</summary>
		public CGSize Size { get; }

		/// <summary>Null when the file is missing or is not an image.</summary>
		public static UIImage FromFile(string filename) => File.Exists(filename) ? Decode(File.ReadAllBytes(filename)) : null;

		/// <summary>Null when the bytes are not an image.</summary>
		public static UIImage LoadFromData(NSData data) => Decode(data.ToArray());

		static UIImage Decode(byte[] bytes)
		{
			try
			{
				return new UIImage(ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha));
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
