/*
 * Tests that platform services are registered before app modules run, and that frame binding
 * follows each binder's declaration. Run must make the iOS log service resolvable while a module's
 * Register executes, and network and location services available afterwards. The binder tests
 * cover four cases: which binders act, several binders sharing one view, releasing every view
 * bound to a frame, and the CanBind and NeedUnbind rules.
 */
using Foundation;
using SolmeTix.Trimming;
using UIKit;

namespace SolmeTix.iOS.Tests
{
	public class StartTests
	{
		class AppModule : Module
		{
			/// <summary>
			/// Holds whatever Service&lt;ILogService&gt; resolves to while Register runs, so the
			/// test can tell whether platform services existed by then.
			/// </summary>
			public ILogService LogSeenAtRegistration;

			public override void Register() => LogSeenAtRegistration = Service<ILogService>.GetInstance();
		}

		[Fact]
		public void Run_registers_the_platform_services_before_the_app_modules()
		{
			var module = new AppModule();

			Bootstrapper.Run(module);

			Assert.IsType<iOSLogService>(module.LogSeenAtRegistration);
			Assert.NotNull(Service<INetworkService>.GetInstance());
			Assert.NotNull(Service<Services.ILocationService>.GetInstance());
		}
	}

	public class FrameBinderTests
	{
		/// <summary>
		/// Every test starts the app first, so services and binders are ready before any BindFrame
		/// call.
		/// </summary>
		public FrameBinderTests() => App.Start();

		/// <summary>A view type only the probe binder below accepts.</summary>
		class ProbeView
		{
			public bool Refuse;
		}

		class ProbeBinder : BindingController<ProbeView, object>
		{
			/// <summary>
			/// Static counters are shared by every test; the rules test zeroes them before
			/// counting.
			/// </summary>
			public static int Binds, Unbinds;
			public static object LastFrame;

			/// <summary>
			/// Setting Refuse makes CanBind false, which the last step of the rules test relies on.
			/// </summary>
			protected override bool CanBind => !View.Refuse;

			protected override void Bind()
			{
				Binds++;
				LastFrame = Frame;
			}

			protected override void Unbind()
			{
				Unbinds++;
				base.Unbind();
			}
		}

		class NeverUnboundBinder : BindingController<ProbeView, string>
		{
			public static int Unbinds;

			/// <summary>
			/// With NeedUnbind false, the test expects Unbind never to be called, so its counter
			/// stays 0.
			/// </summary>
			protected override bool NeedUnbind => false;

			protected override void Bind()
			{
			}

			protected override void Unbind() => Unbinds++;
		}

		/// <summary>
		/// Registers both probe binders once, before any test instance exists, so BindFrame on a
		/// ProbeView can find them.
		/// </summary>
		static FrameBinderTests()
		{
			ReflectionTypes.Register(typeof(ProbeBinder));
			ReflectionTypes.Register(typeof(NeverUnboundBinder));
		}

		[Fact]
		public void Only_registered_binders_act()
		{
			// The registered root binder makes a new attributed string; the unregistered older copy
			// would edit the label's own one in place.
			var label = new UILabel();
			var attributed = new NSMutableAttributedString(new NSAttributedString("old"));
			label.AttributedText = attributed;

			label.BindFrame("new");

			Assert.Equal("new", label.AttributedText.Value);
			// NotSame shows a new attributed string was assigned, and the following check shows
			// the original kept "old".
			Assert.NotSame(attributed, label.AttributedText);
			Assert.Equal("old", attributed.Value);
		}

		[Fact]
		public void Every_accepting_binder_shares_the_view()
		{
			var button = new UIButton();
			var command = new CommandFrame();
			var executed = 0;
			command.Executed += () => executed++;

			button.BindFrame(command);
			// The state changes after binding yet still reaches the button. The tap still runs the
			// command once, so several binders act on the same view.
			command.State = FrameState.Hidden;
			button.SendActionForControlEvents(UIControlEvent.TouchUpInside);

			Assert.True(button.Hidden);
			Assert.False(button.Enabled);
			Assert.Equal(1, executed);
		}

		[Fact]
		public void Unbinding_a_frame_releases_every_view_bound_to_it()
		{
			var frame = new TextFrame { Text = "a" };
			var first = new UILabel();
			var second = new UILabel();
			first.BindFrame(frame);
			second.BindFrame(frame);

			// Unbinding by frame detaches both labels. The later Text change must reach neither,
			// and neither the frame nor a label counts as bound.
			FrameBinder.Unbind(frame);
			frame.Text = "b";

			Assert.Equal("a", first.Text);
			Assert.Equal("a", second.Text);
			Assert.False(FrameBinder.IsViewBinded(frame));
			Assert.False(FrameBinder.IsViewBinded(first));
		}

		[Fact]
		public void Binding_rules_follow_the_binder_declarations()
		{
			ProbeBinder.Binds = ProbeBinder.Unbinds = NeverUnboundBinder.Unbinds = 0;
			var view = new ProbeView();

			// A null frame reaches the object and string binders.
			view.BindFrame(null);
			Assert.Equal(1, ProbeBinder.Binds);
			Assert.Null(ProbeBinder.LastFrame);

			// Binding again drops the old binding first; NeedUnbind false is never unbound.
			var frame = new object();
			view.BindFrame(frame);
			// The count is 1 because the null binding was dropped before the new frame bound.
			Assert.Equal(1, ProbeBinder.Unbinds);
			Assert.Same(frame, view.GetBindedFrame());

			FrameBinder.Unbind(view);
			// The second Unbind on an unbound view adds nothing, so two calls raise the count from
			// 1 to only 2.
			FrameBinder.Unbind(view);
			Assert.Equal(2, ProbeBinder.Unbinds);
			Assert.Equal(0, NeverUnboundBinder.Unbinds);
			Assert.Null(view.GetBindedFrame());

			// CanBind false keeps the binder out.
			new ProbeView { Refuse = true }.BindFrame(frame);
			// The count stays 2, from the null binding and the frame binding; the refusing view
			// added none.
			Assert.Equal(2, ProbeBinder.Binds);
		}
	}
}
