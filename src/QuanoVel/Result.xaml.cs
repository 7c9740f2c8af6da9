/*
 * Shows the outcome of one practice stage, compares it with the best score stored for that
 * practice and stage, displays both, and saves the higher one. The constructor sets the stage
 * maximum and starts a chain: ReadSelectedLevel picks the level folder, then calls ReadScore,
 * which parses the stored scores and calls WriteScore. The stage fields and PracticesScores filled
 * during reading are what WriteScore uses to rebuild the file. Two timers also start: one plays
 * the closing animation after seven seconds unless it was tapped, and one rotates advert images
 * until the page is closed. The page leaves when the animation finishes or back is pressed.
 */
using Lottie.Forms;
using PCLStorage;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Result : ContentPage
    {
        /// <summary>
        /// Stored best for this practice and stage, parsed from the score file in ReadScore.
        /// </summary>
        int OldScore;
        int BestScore;
        readonly int MaxScore;
        readonly int NewScore;
        string selectedLevel;
        /// <summary>
        /// Raw stage texts from the stored "stage1/stage2/stage3" entry; WriteScore writes the two
        /// stages not being updated back unchanged.
        /// </summary>
        string Stage1Score;
        string Stage2Score;
        string Stage3Score;
        /// <summary>
        /// Whole text of the level's score file: comma-separated entries, one per practice, each of
        /// the form "a/b/c".
        /// </summary>
        string PracticesScores;
        readonly string StageName;
        readonly string CurrentPractice;
        /// <summary>
        /// Set when the animation is tapped, so the seven-second timer does not trigger it a second
        /// time.
        /// </summary>
        bool Clicked = false;
        /// <summary>
        /// Stops the advert timer once the page has started closing.
        /// </summary>
        bool Closed = false;
        /// <summary>
        /// Number of the next advert image to show, cycling 1 to 7.
        /// </summary>
        int AdNow = 1;
        public Result(string practiceName, string stageName, int score)
        {
            InitializeComponent();
            PracticeName.Text = practiceName + " - " + stageName;
            StageName = stageName;
            // Stage 3 is scored out of 30; every other stage name is scored out of 15.
            if (StageName == "Stage 3")
            {
                MaxScore = 30;
            }
            else
            {
                MaxScore = 15;
            }
            CurrentPractice = practiceName;
            NewScore = score;
            // The read-and-save chain is started here without being awaited and is handed to
            // App.ShowError together with this page.
            App.ShowError(this, ReadSelectedLevel());
            PlayAds();
            // Returning false makes this a one-shot timer: after seven seconds it fires the
            // animation's click once, unless the user already tapped it.
            Device.StartTimer(TimeSpan.FromSeconds(7), () =>
            {
                if (!Clicked)
                {
                    animationView.Click();
                }
                return false;
            });
        }
        private async void Glow()
        {
            // Ten cycles of 200 ms on and 200 ms off, so the highlight flashes for about four
            // seconds before the final colours are set.
            for (int i = 0; i < 10; ++i)
            {
                Results.TextColor = Color.FromHex("#E7641A");
                BestScoreX.TextColor = Color.FromHex("#E7641A");
                await Task.Delay(200);
                Results.TextColor = Color.White;
                BestScoreX.TextColor = Color.Black;
                await Task.Delay(200);
            }
            Results.TextColor = Color.White;
            BestScoreX.TextColor = Color.FromHex("#E7641A");
            BestResults.TextColor = Color.Black;
        }


        /// <summary>
        /// Returning true consumes the hardware back press, so the page closes only through
        /// OnBackButtonClicked.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            OnBackButtonClicked();
            return true;
        }
        private void OnBackButtonClicked()
        {
            // Marked before popping so the advert timer stops at its next tick.
            Closed = true;
            Navigation.PopModalAsync();
            PopupNavigation.Instance.PushAsync(new LoaddingIndicator(), true);
        }
        /// <summary>
        /// The animation is disabled while the page is hidden and enabled again when it reappears.
        /// </summary>
        protected override void OnDisappearing()
        {
            animationView.IsEnabled = false;
        }

        protected override void OnAppearing()
        {
            animationView.IsEnabled = true;
        }

        void AnimationView_OnClick(object sender, EventArgs e)
        {
            Clicked = true;
            animationView.Play();

        }

        /// <summary>
        /// Closing is tied to the end of the animation, whether it was started by a tap or by the
        /// timer.
        /// </summary>
        void AnimationView_OnFinish(object sender, EventArgs e)
        {
            OnBackButtonClicked();
        }

        private async Task ReadScore()
        {
            IFolder PracticesStages = await FileSystem.Current.LocalStorage.CreateFolderAsync(selectedLevel + "-practices-Score", CreationCollisionOption.OpenIfExists);
            PracticesScores = await ReadFileContent(selectedLevel + "-practices-Score.txt", PracticesStages);
            // The practice number is the second space-separated word of the name; for example,
            // "Practice 4" gives 4, which selects entry index 3.
            int idx = Convert.ToInt32(CurrentPractice.Split(' ')[1]);
            string PracticeScore = PracticesScores.Split(',')[idx - 1];
            if (PracticeScore == null)
            {
                PracticeScore = "0/0/0";
            }
            Stage1Score = PracticeScore.Split('/')[0];
            if (Stage1Score == null)
            {
                Stage1Score = "0";
            }
            Stage2Score = PracticeScore.Split('/')[1];
            if (Stage2Score == null)
            {
                Stage2Score = "0";
            }
            Stage3Score = PracticeScore.Split('/')[2];
            if (Stage3Score == null)
            {
                Stage3Score = "0";
            }
            // The stage is matched by the digit in its name, so "Stage 2" reads the middle value
            // of the entry.
            if (StageName.Contains("1"))
            {
                OldScore = Convert.ToInt32(Stage1Score);
            }
            else if (StageName.Contains("2"))
            {
                OldScore = Convert.ToInt32(Stage2Score);
            }
            else if (StageName.Contains("3"))
            {
                OldScore = Convert.ToInt32(Stage3Score);
            }

            // The file is rewritten in both branches. When the new score is not higher, the old
            // best is kept; when it is higher, it becomes the best and the labels flash.
            if (NewScore <= OldScore)
            {
                BestScore = OldScore;
                Results.Text = "Your Result is: " + NewScore.ToString() + "/" + MaxScore.ToString();
                Results.TextColor = Color.White;
                BestResults.Text = "Your Best Result is: ";
                BestScoreX.Text = BestScore.ToString() + "/" + MaxScore.ToString();
                await WriteScore();
            }
            else if (NewScore > OldScore)
            {
                BestScore = NewScore;
                Results.Text = "Your New Best Result is: " + BestScore.ToString() + "/" + MaxScore.ToString();
                BestResults.Text = "Your New Best Result is: ";
                BestScoreX.Text = BestScore.ToString() + "/" + MaxScore.ToString();
                await WriteScore();
                Glow();
            }

        }
        public async Task WriteScore()
        {
            string PracticeScore = "0/0/0";
            string NewPracticesScore = "";
            IFolder practicesScore = await FileSystem.Current.LocalStorage.CreateFolderAsync(selectedLevel + "-practices-Score", CreationCollisionOption.OpenIfExists);
            // ReplaceExisting recreates the file before the new text is built, so the previous
            // contents must already be in PracticesScores from ReadScore.
            IFile practicesScoreFile = await practicesScore.CreateFileAsync(selectedLevel + "-practices-Score.txt", CreationCollisionOption.ReplaceExisting);
            // Only the slot for the current stage changes. For example, with stored "5/3/0", Stage
            // 2 and a best of 12 give "5/12/0".
            if (StageName.Contains("1"))
            {
                PracticeScore = BestScore.ToString() + "/" + Stage2Score + "/" + Stage3Score;
            }
            else if (StageName.Contains("2"))
            {
                PracticeScore = Stage1Score + "/" + BestScore.ToString() + "/" + Stage3Score;
            }
            else if (StageName.Contains("3"))
            {
                PracticeScore = Stage1Score + "/" + Stage2Score + "/" + BestScore.ToString();
            }
            int Practice = Convert.ToInt32(CurrentPractice.Split(' ')[1]);
            // Positions 1 to 100 are rebuilt in order, each followed by a comma: the current
            // practice gets the new entry, and every other position copies its old entry. At 101
            // the text is written in one call.
            for (int i = 1; i <= 101; ++i)
            {
                if (i == Practice)
                {
                    NewPracticesScore = NewPracticesScore + PracticeScore + ",";
                }
                else if (i == 101)
                {
                    await practicesScoreFile.WriteAllTextAsync(NewPracticesScore);
                }
                else
                {
                    NewPracticesScore = NewPracticesScore + PracticesScores.Split(',')[i - 1] + ",";
                }
            }
        }

        private async Task ReadSelectedLevel()
        {
            IFolder selectedLevelFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("SelectedLevel", CreationCollisionOption.OpenIfExists);
            string SelectedLevel = await ReadFileContent("SelectedLevel.txt", selectedLevelFolder);
            // A stored value containing "1" selects Level_1, one containing "2" selects Level_2,
            // and anything else falls through to Level_3.
            if (SelectedLevel.Contains("1"))
            {
                selectedLevel = "Level_1";
            }
            else if (SelectedLevel.Contains("2"))
            {
                selectedLevel = "Level_2";
            }
            else
            {
                selectedLevel = "Level_3";
            }

            // Scores are read only after the level is known, because the score folder and file
            // names are built from it.
            await ReadScore();
        }

        /// <summary>
        /// Returns the file's text, or null when the folder holds no file with that name.
        /// </summary>
        public static async Task<string> ReadFileContent(string fileName, IFolder rootFolder)
        {
            ExistenceCheckResult IsFileSaved = await rootFolder.CheckExistsAsync(fileName);
            string str = null;
            if (IsFileSaved == ExistenceCheckResult.FileExists)
            {
                var TheFile = await rootFolder.GetFileAsync(fileName);
                str = await TheFile.ReadAllTextAsync();
            }
            return str;
        }

        private void PlayAds()
        {
            // The timer keeps repeating while the callback returns true, which swaps the image
            // every seven seconds. For example, when AdNow is 7 it shows the seventh image, then
            // wraps back to 1.
            Device.StartTimer(TimeSpan.FromSeconds(7), () =>
            {
                if (Closed) return false;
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
                else
                {
                    AdNow = AdNow + 1;
                }
                return true;
            });
        }
    }
}
