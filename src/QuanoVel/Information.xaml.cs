/*
 * Popup page whose tapped animation closes the popup once it finishes, whose tutorial button swaps
 * the popup for a modal introduction page, and whose SigmaWeb element opens a web page on tap.
 */
using System;

namespace QuanoVel
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class Information : Rg.Plugins.Popup.Pages.PopupPage
	{
		public Information()
		{
			InitializeComponent ();
            // Runs after InitializeComponent because SigmaWeb is created by the loaded XAML.
            ClickFunc();
		}

        private void Tutorial_Clicked(object sender, EventArgs e)
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            Navigation.PushModalAsync(new Introduction()).ConfigureAwait(false);
        }

        void AnimationView_OnClick(object sender, EventArgs e)
        {
            this.animationView.Play();
        }
        /// <summary>
        /// The popup closes only when playback ends, so the animation is always seen in full.
        /// </summary>
        void AnimationView_OnFinish(object sender, EventArgs e)
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        void ClickFunc()
        {
            SigmaWeb.GestureRecognizers.Add(new Xamarin.Forms.TapGestureRecognizer()
            {
                Command = new Xamarin.Forms.Command(() => {
                    Xamarin.Essentials.Launcher.TryOpenAsync("http://www.brightlearn.example/index.html");
                })
            });
        }
    }
}
