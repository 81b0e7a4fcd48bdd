/*
 * Lets the user drag the hosting window by pressing the left mouse button inside the region
 * reported by the embedded browser control.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrimerelFisher.Xcalibur.Controls;

namespace BrimerelFisher.Xcalibur.Gateshead.Views
{
   [ExcludeFromCodeCoverage]
   public partial class GhCardView : UserControl
   {
      private Region _region;

      public GhCardView()
      {
         InitializeComponent();
         browser.RegionsChanged += OnRegionsChanged;
      }

      private void OnRegionsChanged(Region region)
      {
         if (region == null)
         {
            return;
         }

         // The mouse handler is attached only for the first non-null region; later updates just
         // replace _region, so the handler is never attached twice.
         if (_region == null)
         {
            browser.PreviewMouseLeftButtonDown += OnBrowserMouseLeftButtonDown;
         }

         _region = region;
      }

      private void OnBrowserMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         var p = e.GetPosition(browser);
         // Only presses inside the region start a drag, and they are marked handled so the browser
         // does not also act on them; presses elsewhere pass through.
         if (_region.IsVisible((float)p.X, (float)p.Y))
         {
            var window = Window.GetWindow(this);
            window?.DragMove();

            e.Handled = true;
         }
      }
   }
}
