// Stand-in for the iOS SDK (ObjCRuntime): a native handle is only carried, never used.
using System;

namespace ObjCRuntime
{
	public readonly struct NativeHandle
	{
		public NativeHandle(IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; }

		public static implicit operator NativeHandle(IntPtr value) => new NativeHandle(value);
	}
}
