/*
 * Lists a level's practices. It reads which level was chosen, loads or creates that level's saved
 * scores, then builds one grid for each practice whose text is embedded in the assembly. Each grid
 * holds a practice button, three stage buttons, their scores and a total. The loading starts from
 * the constructor through App.ShowError, so a failure appears as an alert. Every tap pushes a new
 * modal page, and the animation view pops this page when it finishes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PracticePage : ContentPage
    {
        private string selectedLevel;
        private string PracticesScores;

        public PracticePage()
        {
            InitializeComponent();
            App.ShowError(this, ReadSelectedLevel());
        }

        private async Task ReadSelectedLevel()
        {
            IFolder selectedLevelFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("SelectedLevel", CreationCollisionOption.OpenIfExists);
            string SelectedLevel = await Result.ReadFileContent("SelectedLevel.txt", selectedLevelFolder);
            // The digit 1 is checked first: "Level 1" gives Level_1, and text with neither 1 nor 2
            // gives Level_3. Null content throws here and ends up as an alert.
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
            // Shows the file's text as written, not the folder name chosen above.
            LevelName.Text = SelectedLevel;
            await ReadScore();
            // ClickFunc reads PracticesScores, so it must run after ReadScore completes.
            ClickFunc();
        }

        private async Task ReadScore()
        {
            IFolder PracticesStages = await FileSystem.Current.LocalStorage.CreateFolderAsync(selectedLevel + "-practices-Score", CreationCollisionOption.OpenIfExists);
            PracticesScores = await Result.ReadFileContent(selectedLevel + "-practices-Score.txt", PracticesStages);
            if (PracticesScores == null)
            {
                // A first visit gets 100 "0/0/0," entries, one for each possible practice, and
                // saves them for later visits. The trailing comma adds an empty 101st part that is
                // never indexed.
                PracticesScores = string.Concat(Enumerable.Repeat("0/0/0,", 100));
                IFile practicesScoreFile = await PracticesStages.CreateFileAsync(selectedLevel + "-practices-Score.txt", CreationCollisionOption.ReplaceExisting);
                await practicesScoreFile.WriteAllTextAsync(PracticesScores);
            }
        }

        private void ClickFunc()
        {
            var assembly = typeof(PracticePage).GetTypeInfo().Assembly;
            for (int i = 1; i <= 100; ++i)
            {
                string practiceName = "Practice " + i;
                // Practices 1 to 100 may have gaps. One without an embedded resource, such as
                // "QuanoVel.Level_1.Practice 3.txt", gets no grid but keeps its score slot.
                if (assembly.GetManifestResourceInfo("QuanoVel." + selectedLevel + "." + practiceName + ".txt") == null)
                {
                    continue;
                }
                // Entry i-1 holds the three stage scores, e.g. "4/0/15" gives 4, 0 and 15. A saved
                // string with fewer entries or parts throws here or below.
                string[] scores = PracticesScores.Split(',')[i - 1].Split('/');
                Grid stagesGrid = new Grid { ColumnSpacing = 5, RowSpacing = 15 };
                // practiceName is declared inside the loop, so each lambda opens its own practice.
                // Row 0 holds the practice across three columns, row 1 the stages, row 2 their
                // scores out of 15, 15 and 30, and row 3 the total.
                Frame practiceFrame = StageFrame(practiceName, practiceName, NamedSize.Title, () => new Practices(practiceName));
                Grid.SetColumnSpan(practiceFrame, 3);
                stagesGrid.Children.Add(practiceFrame, 0, 0);
                stagesGrid.Children.Add(StageFrame("Practice" + i + "Stage1", "Stage 1", NamedSize.Medium, () => new Stage1(practiceName, "Stage 1")), 0, 1);
                stagesGrid.Children.Add(StageFrame("Practice" + i + "Stage2", "Stage 2", NamedSize.Medium, () => new Stage2(practiceName, "Stage 2")), 1, 1);
                stagesGrid.Children.Add(StageFrame("Practice" + i + "Stage3", "Stage 3", NamedSize.Medium, () => new Stage3(practiceName, "Stage 3")), 2, 1);
                stagesGrid.Children.Add(new Label { Text = scores[0] + "/15", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), HorizontalOptions = LayoutOptions.Center }, 0, 2);
                stagesGrid.Children.Add(new Label { Text = scores[1] + "/15", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), HorizontalOptions = LayoutOptions.Center }, 1, 2);
                stagesGrid.Children.Add(new Label { Text = scores[2] + "/30", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), HorizontalOptions = LayoutOptions.Center }, 2, 2);
                FormattedString resultText = new FormattedString();
                resultText.Spans.Add(new Span { Text = "Your Result is: " });
                // The total adds the three parts, so "4/0/15" shows 19; a part that is not a whole
                // number throws FormatException.
                resultText.Spans.Add(new Span { Text = scores.Sum(s => Convert.ToInt32(s)).ToString(), TextColor = Color.FromHex("#E7641A") });
                Label resultLabel = new Label { FormattedText = resultText, FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)), HorizontalOptions = LayoutOptions.Center };
                Grid.SetColumnSpan(resultLabel, 3);
                stagesGrid.Children.Add(resultLabel, 0, 3);
                PracticesList.Children.Add(stagesGrid);
            }
        }

        private Frame StageFrame(string name, string text, NamedSize size, Func<Page> open)
        {
            // StyleId gives the frame a findable name such as "Practice2Stage1".
            Frame frame = new Frame
            {
                StyleId = name,
                Padding = new Thickness(12, 7, 12, 7),
                CornerRadius = 30,
                BorderColor = Color.FromHex("#E7641A"),
                BackgroundColor = Color.FromHex("#E7641A"),
                Content = new Label { Text = text, TextColor = Color.White, FontSize = Device.GetNamedSize(size, typeof(Label)), HorizontalOptions = LayoutOptions.Center }
            };
            frame.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // open runs on every tap, so each tap gets a new page; the push is not
                    // awaited.
                    Navigation.PushModalAsync(open());
                })
            });
            return frame;
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopModalAsync();
            // Returning true suppresses the default back handling once this modal page is popped.
            return true;
        }

        protected override void OnDisappearing()
        {
            // The animation view is enabled only while this page is on screen.
            animationView.IsEnabled = false;
        }

        protected override void OnAppearing()
        {
            animationView.IsEnabled = true;
        }

        private void AnimationView_OnClick(object sender, EventArgs e)
        {
            animationView.Play();
        }

        private void AnimationView_OnFinish(object sender, EventArgs e)
        {
            // Tapping the animation plays it, and its end closes this page.
            Navigation.PopModalAsync();
        }
    }
}
