/*
 * Runs a swipeable introduction with a flipping word card and a one-question quiz. The constructor
 * wires the quiz taps and starts a short animation. Appearing starts a 2-second repeating timer
 * that flips the card between its English word and its synonyms. Any answer tap locks all four
 * choices, marks the result and, one second later, moves to the fifth carousel child.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Introduction : CarouselPage
    {
        /// <summary>
        /// False while the English word shows; each flip toggles it so the next flip shows the
        /// other face.
        /// </summary>
        bool Turn;
        /// <summary>
        /// True while the page is on screen; the flip timer reads it to decide whether to keep
        /// running.
        /// </summary>
        bool Shown;
        /// <summary>
        /// True while a flip timer is alive, so repeated OnAppearing calls don't start a second
        /// timer.
        /// </summary>
        bool Flipping;
        public Introduction()
        {
            InitializeComponent();
            ClickFunc();
            // Returning false makes this a one-shot that fires once, after 0.1 seconds.
            Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
            {
                clickHere1.Play();
                return false;
            });
        }
        protected override void OnAppearing()
        {
            Shown = true;
            // If the page reappears within the 2-second wait, the old timer sees Shown again and
            // keeps going.
            if (Flipping)
                return;
            Flipping = true;
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                // Clearing Flipping while stopping lets the next OnAppearing start a fresh timer.
                if (!Shown)
                    return Flipping = false;
                // FlipButton disables the card during its first half-turn, so a tick landing then
                // skips the flip. The task isn't awaited.
                if (Word1_1.IsEnabled)
                    FlipButton();
                return true;
            });
        }
        protected override void OnDisappearing()
        {
            Shown = false;
        }
        private async Task FlipButton()
        {
            // Each half of the flip takes 400 ms, 800 ms in all, which is inside the 2-second
            // timer period.
            var timeout = 400U;
            Word1_1.IsEnabled = false;
            await Word1_1.RotateYTo(-90, timeout);
            // Jumping from -90 to -270 keeps the card edge-on, so the face swap is hidden and the
            // second half-turn reveals the other side.
            Word1_1.RotationY = -270;
            if (Turn == false)
            {
                WordEng.IsVisible = false;
                WordSynAR.IsVisible = true;
                WordSynEN.IsVisible = true;
                Turn = true;
                Word1_1.IsEnabled = true;
            }
            else
            {
                WordEng.IsVisible = true;
                WordSynEN.IsVisible = false;
                WordSynAR.IsVisible = false;
                Turn = false;
                Word1_1.IsEnabled = true;
            }
            await Word1_1.RotateYTo(-360, timeout);
            // -360 and 0 are the same angle. Resetting makes the next flip start from 0 again.
            Word1_1.RotationY = 0;

        }
        private void CurrentPage0(object sender, EventArgs e)
        {

            CurrentPage = Children[0];
        }

        private void CurrentPage1(object sender, EventArgs e)
        {
            clickHere2.Play();
            CurrentPage = Children[1];
        }

        private void CurrentPage2(object sender, EventArgs e)
        {
            clickHere3.Play();
            clickHere3.IsVisible = true;
            CurrentPage = Children[2];
        }

        private void CurrentPage3(object sender, EventArgs e)
        {
            CurrentPage = Children[3];
        }
        private void ClickFunc()
        {
            Word1F.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Word1F is the correct answer: it turns orange, and disabling all four
                    // choices makes only the first tap count.
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    Score.Text = "1";
                    Results();
                })//end of Command
            });//end of GestureRecognizer

            Word2F.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // A wrong choice still highlights Word1F as correct and marks the tapped word
                    // red with an X. Score isn't set here.
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    Word2.TextColor = Color.Red;
                    Word2.Text += "  X";
                    Results();
                })//end of Command
            });//end of GestureRecognizer

            Word3F.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    Word3.TextColor = Color.Red;
                    Word3.Text += "  X";
                    Results();
                })//end of Command
            });//end of GestureRecognizer

            Word4F.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    Word4.TextColor = Color.Red;
                    Word4.Text += "  X";
                    Results();
                })//end of Command
            });//end of GestureRecognizer
        }//end of ClickFunc
        private void Results()
        {
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // Children[4] is reached one second after any answer, and returning false runs
                // this once.
                CurrentPage = Children[4];
                return false;
            });
        }//end of Results
        private void Finish_Clicked(object sender, EventArgs e)
        {
            // Shows MainPage modally over the carousel; the returned task isn't awaited.
            Navigation.PushModalAsync(new MainPage());
        }
    }//end of public partial class Introduction
}
