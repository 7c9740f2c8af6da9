/*
 * Main menu page. The start button animates and then opens level selection as a modal page. A
 * banner cycles through seven ad images every 2.5 seconds while the page is shown. Taps on the
 * banner, the web logo and the social buttons open external pages. The ad timer is stopped and
 * restarted through the banner's IsEnabled flag as the page disappears and reappears.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Timers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FireSharp;
using FireSharp.Config;
using FireSharp.Response;
using Plugin.SimpleAudioPlayer;
using Rg.Plugins.Popup.Services;


namespace QuanoVel
{
    [DesignTimeVisible(false)]

    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// The start image's scale at construction; press, release and start animations scale from
        /// this base, so repeated presses do not compound.
        /// </summary>
        double _scale;
        public MainPage()
        {
            InitializeComponent();
            _scale = StartImg.Scale;
            ClickFunc();
            PlayAds();
        }
        private void ClickFunc()
        {
            SigmaWeb.GestureRecognizers.Add(new TapGestureRecognizer()
            {

                Command = new Command(() =>
                {
                    Launcher.TryOpenAsync("http://www.company.example/index.html");

                })
            });
            ImageAds.GestureRecognizers.Add(new TapGestureRecognizer()
            {

                Command = new Command(() =>
                {
                    Launcher.TryOpenAsync("http://www.company.example/index.html");

                })
            });
        }
        /// <summary>
        /// The rotation is not awaited, so it runs alongside the 500 ms scale-up, and navigation
        /// starts once the scale-up finishes.
        /// </summary>
        async void StartEffect() {
            StartImg.RelRotateTo(360, 500);
            await StartImg.ScaleTo(_scale * 1.5, 500).ConfigureAwait(true);
            await Navigation.PushModalAsync(new SelectLevel(), true).ConfigureAwait(false);
            
        }
        /// <summary>
        /// AdNow is the next ad to show (1 to 7); AdsPlaying records whether a timer is still
        /// running, so OnAppearing does not start a second one.
        /// </summary>
        int AdNow = 1;
        bool AdsPlaying;
        private void PlayAds() {
            AdsPlaying = true;
            // The timer repeats while the callback returns true; for example, with AdNow at 7 it
            // shows ad7, resets to 1, and the next tick shows ad1.
            Device.StartTimer(TimeSpan.FromSeconds(2.5), () =>
            {
                // A disabled banner acts as the stop signal; this one assignment clears AdsPlaying
                // and returns false, which ends the timer.
                if (!ImageAds.IsEnabled)
                    return AdsPlaying = false;
                switch (AdNow)
                {
                    case 1:
                        ImageAds.Source = "ad1.jpg";
                        break;
                    case 2:
                        ImageAds.Source = "ad2.jpg";
                        break;
                    case 3:
                        ImageAds.Source = "ad3.jpg";
                        break;
                    case 4:
                        ImageAds.Source = "ad4.jpg";
                        break;
                    case 5:
                        ImageAds.Source = "ad5.jpg";
                        break;
                    case 6:
                        ImageAds.Source = "ad6.jpg";
                        break;
                    case 7:
                        ImageAds.Source = "ad7.jpg";

                        break;
                }
                if (AdNow >= 7)
                {
                    AdNow = 1;
                }
                else {
                    AdNow++;
                }
                return true;
                })  ;
        }
       
        /// <summary>
        /// Pops the modal stack itself; returning false does not cancel the platform's default back
        /// handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            OnBackButtonClicked();
            return false;
        }
        void OnBackButtonClicked()
        {
            this.Navigation.PopModalAsync();
           
        }

        /// <summary>
        /// The timer notices this at its next tick, up to 2.5 seconds later.
        /// </summary>
        protected override void OnDisappearing()
        {
            ImageAds.IsEnabled = false;
        }
        /// <summary>
        /// If the page returns before that tick, the old timer sees the banner enabled again and
        /// keeps running, so no duplicate timer is started.
        /// </summary>
        protected override void OnAppearing()
        {
           

            ImageAds.IsEnabled = true;
            if (!AdsPlaying)
                PlayAds();
        }
        void IGLogo_Clicked(object sender, EventArgs e)
        {
            Xamarin.Essentials.Launcher.TryOpenAsync("https://www.instagram.com/example.company/");
        }
        /// <summary>
        /// Tries the app URI first; TryOpenAsync returns false when nothing handles it, and the web
        /// page is opened instead.
        /// </summary>
        async void FBLogo_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!await Xamarin.Essentials.Launcher.TryOpenAsync("fb://page/000000000000000"))
                    await Xamarin.Essentials.Launcher.TryOpenAsync("https://www.facebook.com/000000000000000/");
            }
            catch (Exception ex)
            {
                DisplayAlert("Alert", "Error :" + ex.Message, "ok");
                Xamarin.Essentials.Launcher.TryOpenAsync("https://www.facebook.com/000000000000000/");
            }
        }
        /// <summary>
        /// Shrinks to the base scale divided by 1.2, e.g. 1.0 becomes about 0.83; release restores
        /// it over 500 ms.
        /// </summary>
        void StartImg_Pressed(object sender, EventArgs e)
        {
            StartImg.ScaleTo(_scale / 1.2, 300);
        }
        void StartImg_Clicked(object sender, EventArgs e)
        {
            StartEffect();
        }
        void StartImg_Released(object sender, EventArgs e)
        {
            StartImg.ScaleTo(_scale, 500);
        }

        /// <summary>
        /// Information is shown as a popup through the popup plugin rather than as a modal page.
        /// </summary>
        void Information_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PushAsync(new QuanoVel.Information(), true).ConfigureAwait(true);
        }
    }

}
