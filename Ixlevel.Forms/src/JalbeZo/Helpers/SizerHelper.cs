/*
 * Measures the rendered height of six font sizes. It adds invisible probe labels to a
 * caller-supplied StackLayout and records each label's Height from its SizeChanged event. Once all
 * six heights are positive, it hides and empties the layout on the main thread and logs the
 * values. The height fields stay 0 until AddSizeControls has been called with a layout that
 * actually gets laid out.
 */
using JalbeZo.Helpers;
using Xamarin.Forms;

namespace JalbeZo.Helpers
{
    public class SizerHelper
    {
        #region Control Declarations
        /// <summary>
        /// Probe labels, one per font size taken from UtilIxlevel; each exists only to be measured.
        /// </summary>
        Label lblFontSizeMicro;
        Label lblFontSizeSmall;
        Label lblFontSize;
        Label lblFontSizeLarge;
        Label lblFontSizeXLarge;
        Label lblFontSizeXXLarge;
        #endregion
        
        /// <summary>
        /// The measured heights; 0 means not yet measured, which the completion check relies on.
        /// </summary>
        public double FontSizeHeightMicro;
        public double FontSizeHeightSmall;
        public double FontSizeHeight;
        public double FontSizeHeightLarge;
        public double FontSizeHeightXLarge;
        public double FontSizeHeightXXLarge;

        public double GameButtonHeightAuto { get; set; }
        /// <summary>
        /// Kept so the completion step can hide and clear the layout that holds the probes.
        /// </summary>
        Xamarin.Forms.StackLayout slRoot;
        
        public SizerHelper()
        {

        }

        public void AddSizeControls(Xamarin.Forms.StackLayout sl)
        {
            // This is stored before any label is added, because the completion check dereferences
            // it.
            slRoot = sl;
            // Zero opacity hides the probes while they are still laid out and sized; disabling
            // keeps them from taking input.
            sl.Opacity = 0;
            sl.IsEnabled = false;
            sl.VerticalOptions = Xamarin.Forms.LayoutOptions.Start;
            sl.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            sl.BackgroundColor = Xamarin.Forms.Color.BlueViolet;



            #region Font Size Heights
            lblFontSizeMicro = new Xamarin.Forms.Label
            {
                FontSize = Ixlevel.Forms.Helpers.UtilIxlevel.Current.FontSizeMicro,
                Text = "Micro"
            };
            // SizeChanged may fire more than once; each firing overwrites the height and re-runs
            // the completion check.
            lblFontSizeMicro.SizeChanged += (sender, e) =>
            {
                FontSizeHeightMicro = ((Xamarin.Forms.Label)sender).Height;
                CheckIfAllSizesAreDoneAndRemoveControls();
            };

            lblFontSizeSmall = new Xamarin.Forms.Label
            {
                FontSize = Ixlevel.Forms.Helpers.UtilIxlevel.Current.FontSizeSmall,
                Text = "Small"
            };
            lblFontSizeSmall.SizeChanged += (sender, e) =>
            {
                FontSizeHeightSmall = ((Xamarin.Forms.Label)sender).Height;
                CheckIfAllSizesAreDoneAndRemoveControls();
            };

            lblFontSize = new Xamarin.Forms.Label
            {
                FontSize = Ixlevel.Forms.Helpers.UtilIxlevel.Current.FontSize,
                Text = "Normal"
            };
            lblFontSize.SizeChanged += (sender, e) =>
            {
                FontSizeHeight = ((Xamarin.Forms.Label)sender).Height;
                CheckIfAllSizesAreDoneAndRemoveControls();
            };

            lblFontSizeLarge = new Xamarin.Forms.Label
            {
                FontSize = Ixlevel.Forms.Helpers.UtilIxlevel.Current.FontSizeLarge,
                Text = "Large"
            };
            lblFontSizeLarge.SizeChanged += (sender, e) =>
            {
                FontSizeHeightLarge = ((Xamarin.Forms.Label)sender).Height;
                CheckIfAllSizesAreDoneAndRemoveControls();
            };


            lblFontSizeXLarge = new Xamarin.Forms.Label
            {
                FontSize = Ixlevel.Forms.Helpers.UtilIxlevel.Current.FontSizeXLarge,
                Text = "XLarge"
            };
            lblFontSizeXLarge.SizeChanged += (sender, e) =>
            {
                FontSizeHeightXLarge = ((Xamarin.Forms.Label)sender).Height;
                CheckIfAllSizesAreDoneAndRemoveControls();
            };

            lblFontSizeXXLarge = new Xamarin.Forms.Label
            {
                FontSize = Ixlevel.Forms.Helpers.UtilIxlevel.Current.FontSizeXXLarge,
                Text = "XXLarge"
            };
            lblFontSizeXXLarge.SizeChanged += (sender, e) =>
            {
                FontSizeHeightXXLarge = ((Xamarin.Forms.Label)sender).Height;
                CheckIfAllSizesAreDoneAndRemoveControls();
            };
            #endregion

            // Adding the labels to the layout is what lets them be laid out and raise SizeChanged;
            // they stack in this order from top to bottom.
            sl.Children.Add(lblFontSizeMicro);
            sl.Children.Add(lblFontSizeSmall);
            sl.Children.Add(lblFontSize);
            sl.Children.Add(lblFontSizeLarge);
            sl.Children.Add(lblFontSizeXLarge);
            sl.Children.Add(lblFontSizeXXLarge);
        }
        /// <summary>
        /// Called after every height update; it acts only when all six heights are above 0.
        /// </summary>
        private void CheckIfAllSizesAreDoneAndRemoveControls()
        {
            if (FontSizeHeightMicro > 0 && FontSizeHeightSmall > 0 && FontSizeHeight > 0 && FontSizeHeightLarge > 0 && FontSizeHeightXLarge > 0 && FontSizeHeightXXLarge > 0)
            {
                // The layout changes are queued on the main thread, where the visual tree may be
                // modified.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                        // Hiding and clearing removes the probe labels from view, while the
                        // measured heights stay in the public fields.
                        slRoot.IsVisible = false;
                        slRoot.Children.Clear();


                        Log.Current.WriteLine("FontSizeHeightMicro   : " + FontSizeHeightMicro.ToString());
                        Log.Current.WriteLine("FontSizeHeightSmall   : " + FontSizeHeightSmall.ToString());
                        Log.Current.WriteLine("FontSizeHeight        : " + FontSizeHeight.ToString());
                        Log.Current.WriteLine("FontSizeHeightLarge   : " + FontSizeHeightLarge.ToString());
                        Log.Current.WriteLine("FontSizeHeightXLarge  : " + FontSizeHeightXLarge.ToString());
                        Log.Current.WriteLine("FontSizeHeightXXLarge : " + FontSizeHeightXXLarge.ToString());

                });
            }

            
        }
    }
}
