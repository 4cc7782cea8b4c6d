// Does what an iOS app does with SolmeTix.iOS: starts its modules, binds views to frames, and lets
// the user edit. The views come from the iOS stand-in (stubs/iOS), so the user's typing is simulated.
using System;
using Foundation;
using SolmeTix;
using UIKit;

class GreetingModule : Module
{
	public override void Register()
	{
		// The platform module has already run, so its services are there.
		var device = Service<IDeviceInfo>.GetInstance();
		Console.WriteLine($"started on {device.OSName} {device.OSVersion} ({device.Model})");
	}
}

static class Program
{
	static void Main()
	{
		Bootstrapper.Run(new GreetingModule());

		var greeting = new TextFrame { Text = "Hello" };
		var name = new TextEditorFrame { Hint = "Your name", MaxLength = 10 };
		name.PropertyChanged += (sender, e) =>
		{
			if (e.PropertyName == nameof(TextEditorFrame.Text))
				greeting.Text = "Hello, " + name.Text;
		};

		var label = new UILabel();
		var field = new UITextField();
		label.BindFrame(greeting);
		field.BindFrame(name);
		Console.WriteLine($"placeholder: {field.Placeholder}");

		field.BecomeFirstResponder();
		field.SimulateTyping(new NSRange(0, 0), "Anna Karenina");

		Console.WriteLine($"field text:  {field.Text}");
		Console.WriteLine($"frame text:  {name.Text}");
		Console.WriteLine($"label text:  {label.Text}");
	}
}
