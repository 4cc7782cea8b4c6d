/*
 * Finds the UIWindow for a view, a view controller, a window scene or the whole application. The
 * application overload narrows to its single window scene and then defers to the scene overload.
 * Null input gives null at every level, and ambiguity throws instead of guessing: several scenes,
 * or several application windows with no single key one.
 */
using System;
using System.Linq;
using Foundation;
using UIKit;
using UIKitApplication =  UIKit.UIApplication;

namespace SolmeTix
{
   /// <summary>
   /// Resolves the native <see cref="UIWindow"/> associated with an SolmeTix view/controller.
   /// </summary>
   public static class IOSWindowResolver
   {
      /// <summary>Resolves a view's window.</summary>
      public static UIWindow? GetWindow(UIView? view) => view?.Window;

      /// <summary>Resolves a controller's window.</summary>
      public static UIWindow? GetWindow(UIViewController? controller)
      {
         // Walks parents first, then presenting controllers, checking IsViewLoaded before touching
         // View because reading View on an unloaded controller would load it; the first loaded
         // view that has a window wins.
         for (var candidate = controller; candidate is not null; candidate = candidate.ParentViewController ?? candidate.PresentingViewController)
            if (candidate.IsViewLoaded && candidate.View.Window is not null)
               return candidate.View.Window;

         return null;
      }

      /// <summary>Resolves the scene's only application window.</summary>
      public static UIWindow? GetWindow(UIWindowScene? scene)
      {
         if (scene is null)
            return null;

         // Only windows with a root controller count. Example: two such windows with one key
         // returns the key one; two with none key throws; zero returns null.
         var applicationWindows = scene.Windows.Where(w => w.RootViewController is not null).ToArray();
         var keyWindows = applicationWindows.Where(w => w.IsKeyWindow).ToArray();

         if (keyWindows.Length == 1)
            return keyWindows[0];
         if (applicationWindows.Length == 1)
            return applicationWindows[0];
         if (applicationWindows.Length > 1)
            throw new InvalidOperationException("Specify the view/controller's window: this scene has multiple application windows.");

         return null;
      }

      /// <summary>Resolves the window of the only connected window scene.</summary>
      public static UIWindow? GetWindow(UIKitApplication? application)
      {
         if (application is null)
            return null;

         var scenes = application.ConnectedScenes.OfType<UIWindowScene>().ToArray();
         if (scenes.Length > 1)
            throw new InvalidOperationException("Specify a scene or view/controller; SolmeTix cannot select among multiple scenes.");

         return scenes.Length == 1 ? GetWindow(scenes[0]) : null;
      }
   }
}
