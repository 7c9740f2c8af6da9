/*
 * Drives the app from a fresh start through its main screen, information popup, tutorial, level
 * selection and phone validation form. Tests check the screen text that Phone returns, the
 * messages it records and the files the app saves. Each test calls Start first, and most then
 * chain tap, wait and back commands before checking the result.
 */
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace QuanoVel.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartShowsTheMainScreen()
        {
            Start();
            var screen = Phone.Screen();
            Assert.StartsWith("== MainPage", screen);
            Assert.Contains("ImageButton StartImg [LogoStart.png]", screen);
            Assert.Contains("Image ImageAds [ad7.jpg]", screen);
        }

        [Fact]
        public void MainScreenOpensLevelsRotatesAdsAndOpensLinks()
        {
            Start();
            Assert.Contains("Image ImageAds [ad1.jpg]", Run("wait 2.6"));
            Run("tap SigmaWeb", "tap FBLogo");
            Assert.Equal(new[] { "open http://www.company.example/index.html", "open https://www.facebook.com/000000000000000/" }, Phone.Messages);
            Assert.StartsWith("== SelectLevel", Run("tap StartImg"));
            // The wait happens while the level screen covers the main screen, and the ad is still
            // ad1 afterwards, so the test expects rotation not to advance while the main screen is
            // covered.
            Assert.Contains("Image ImageAds [ad1.jpg]", Run("wait 2.6", "back"));
            Assert.Contains("Image ImageAds [ad2.jpg]", Run("wait 2.6"));
        }

        [Fact]
        public void InformationPopupOpensTheSiteClosesAndOpensTheTutorial()
        {
            Start();
            Assert.StartsWith("== Information", Run("tap Information"));
            Run("tap SigmaWeb");
            // Single() also checks that tapping the site link recorded exactly one message since
            // start.
            Assert.Equal("open http://www.brightlearn.example/index.html", Phone.Messages.Single());
            Assert.StartsWith("== MainPage", Run("tap animationView"));
            Assert.StartsWith("== Introduction Step 1", Run("tap Information", "tap tutorial"));
        }

        [Fact]
        public void TutorialWalksThroughItsStepsAndBackToTheMainScreen()
        {
            Start();
            Run("tap Information", "tap tutorial");
            Assert.StartsWith("== Introduction Step 2", Run("tap Level1"));
            Assert.StartsWith("== Introduction Step 3", Run("tap next"));
            var word = Find<Label>("WordEng");
            // Samples the label's visibility once a second for five seconds: 2 distinct values
            // mean the flash card flipped, and 1 means it stayed on one side.
            int Sides() => Enumerable.Range(0, 5).Select(_ => { Run("wait 1"); return word.IsVisible; }).Distinct().Count();
            Assert.Equal(2, Sides());
            Assert.StartsWith("== Introduction Step 4", Run("tap Play"));
            Run("tap Word1F");
            Assert.Equal("1", Text("Score"));
            Assert.StartsWith("== Introduction Step 5", Run("wait 1.2"));
            Assert.StartsWith("== MainPage", Run("tap Let's start!"));
            // After returning to the main screen the label keeps one side, and popping the top
            // modal page makes it flip again.
            Assert.Equal(1, Sides());
            Phone.App.MainPage.Navigation.PopModalAsync();
            Assert.Equal(2, Sides());
        }

        [Fact]
        public void TutorialMarksAWrongAnswer()
        {
            Start();
            Run("tap Information", "tap tutorial", "tap Level1", "tap next", "tap Play", "tap Word2F");
            Assert.Equal("0", Text("Score"));
            Assert.EndsWith("  X", Text("Word2"));
            Assert.Equal(Color.Red, Find<Label>("Word2").TextColor);
        }

        [Fact]
        public void LevelSelectionSavesTheLevelAndOpensThePracticeList()
        {
            Start();
            Run("tap StartImg");
            Assert.StartsWith("== PracticePage", Run("tap Level2"));
            Assert.Equal("Level 2", Saved("SelectedLevel"));
            Assert.Equal("Level 2", Text("LevelName"));
            // A newly opened level gets a score file of 100 comma-terminated 0/0/0 entries.
            Assert.Equal(string.Concat(Enumerable.Repeat("0/0/0,", 100)), Saved("Level_2-practices-Score"));
            Assert.StartsWith("== SelectLevel", Run("back"));
        }

        [Fact]
        public void HighlightFormStrokesTheFocusedField()
        {
            Start();
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PhoneValidate("+972501234567"));
            var canvas = Find<SKCanvasView>("_skCanvasView");
            var code = Find<Entry>("CodeV");
            // Canvas, form and entry are laid out by hand so that the painted stroke lands at
            // known positions.
            canvas.Layout(new Rectangle(0, 0, 200, 300));
            Find<StackLayout>("_formLayout").Layout(new Rectangle(0, 0, 200, 300));
            code.Layout(new Rectangle(20, 100, 160, 40));
            SKColor edge = default, inside = default;
            canvas.PaintSurface += (s, e) =>
            {
                using var image = e.Surface.Snapshot();
                using var bitmap = SKBitmap.FromImage(image);
                // Both sample points sit at the entry's vertical middle (100 + 40/2 = 120): x 20
                // is its left edge and x 100 its centre (20 + 160/2), each coordinate doubled for
                // the bitmap.
                edge = bitmap.GetPixel(2 * 20, 2 * 120);
                inside = bitmap.GetPixel(2 * 100, 2 * 120);
            };
            // Typing into the code entry triggers the repaint that fills edge and inside.
            Run("type CodeV 12");
            Assert.True(edge.Alpha > 0);
            Assert.Equal(0, inside.Alpha);
        }
    }
}
