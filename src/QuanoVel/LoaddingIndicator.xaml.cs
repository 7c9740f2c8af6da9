/*
 * Shows a loading animation in a popup that a background tap cannot close, and opens the practice
 * page when the animation finishes.
 */
using System;
using Lottie.Forms;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoaddingIndicator : PopupPage
    {
        public LoaddingIndicator()
        {
            InitializeComponent();
            CloseWhenBackgroundIsClicked = false;
        }

        /// <summary>
        /// Pushes the practice page modally, then pops this popup with animation; neither call is
        /// awaited.
        /// </summary>
        private void loading_OnFinish(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new PracticePage());
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
