/*
 * Runs one stage of a 15-question synonym quiz: each question shows a word, its synonym and three
 * other words drawn at random, and the player taps the synonym. The constructor starts reading the
 * stored level and sound settings; the level read decides which embedded word list GetWords loads
 * and then shows the first question. Tapping an answer sets the pending result in scoring and
 * calls StartTimer, which plays feedback, adds to score, and either calls GetWords for the next
 * question or opens the Result page after question 15. The shuffled list, QuestionNumber, scoring
 * and NoSynonym are shared by these steps.
 */
using PCLStorage;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Stage2 : ContentPage
    {
        /// <summary>
        /// Used only by GetRandomWords to pick distractor lines; Randomize uses the separate static
        /// rng.
        /// </summary>
        private Random rnd = new Random();
        /// <summary>
        /// Built once per page by GetWords from the stage's 15 lines and then indexed by
        /// QuestionNumber, so the question order stays fixed for the whole stage.
        /// </summary>
        private List<string> NewshuffledList;
        /// <summary>
        /// Number of questions answered correctly so far, shown as "score/15" and passed to Result.
        /// </summary>
        private int score = 0;
        /// <summary>
        /// Result of the current question: 1 after the synonym is chosen (or credited
        /// automatically), 0 after a wrong choice. StartTimer adds it to score and resets it.
        /// </summary>
        private int scoring = 0;
        private string currentLine;
        private string selectedLevel;
        /// <summary>
        /// One-based; GetWords reads NewshuffledList[QuestionNumber - 1], so 1 through 15 map to
        /// indexes 0 through 14.
        /// </summary>
        private int QuestionNumber = 1;
        private readonly string CurrentPractice;
        private readonly string StageName;
        /// <summary>
        /// "On" until the first GetWords call shuffles the list, then "Off" so later questions
        /// reuse that order.
        /// </summary>
        string ShuffleMode = "On";
        /// <summary>
        /// Kept as the text "true" or "false" because it is written to and read from SoundMode.txt
        /// as is; StartTimer plays sounds only when it equals "true".
        /// </summary>
        string SoundMode = "true";
        /// <summary>
        /// Set by GetWords when the current line has no synonym, so a tap on Word1F in that case
        /// doesn't score twice; StartTimer clears it.
        /// </summary>
        bool NoSynonym = false;
        public Stage2(string practiceName, string stageName)
        {
            InitializeComponent();
            PracticeName.Text = practiceName + " - " + stageName;
            CurrentPractice = practiceName;
            StageName = stageName;
            // The level must be known before any words can load, so GetWords runs at the end of
            // ReadSelectedLevel rather than here.
            App.ShowError(this, ReadSelectedLevel());
            ClickFunc();
            Score.Text = score + "/15";
            App.ShowError(this, ReadSound());
            StageQuestion.Text = "Question " + QuestionNumber;
        }
        /// <summary>
        /// Word1F always holds the synonym, so only its handler can give a point; the other three
        /// mark their own label with a red "  X". Every handler disables all four frames first so a
        /// second tap can't change the answer.
        /// </summary>
        private void ClickFunc()
        {
            Word1F.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    // In the no-synonym case the timer set in GetWords has already credited the
                    // point and called StartTimer, so a tap here only locks the frames.
                    if (!NoSynonym)
                    {
                        scoring = scoring + 1;
                        StartTimer();
                    }             
                })
            });
            // Wrong answers set scoring to 0 but still highlight Word1F, so the player sees which
            // word was correct.
            Word2F.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    scoring = 0;
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    Word2.TextColor = Color.Red;
                    Word2.Text = Word2.Text + "  X";
                    StartTimer();
                })
            });
            Word3F.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    scoring = 0;
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    Word3.TextColor = Color.Red;
                    Word3.Text = Word3.Text + "  X";
                    StartTimer();
                })
            });
            Word4F.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    scoring = 0;
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    Word4.TextColor = Color.Red;
                    Word4.Text = Word4.Text + "  X";
                    StartTimer();
                })
            });
        }
        private void Close_OnClick(object sender, EventArgs e)
        {
            ShowExitDialog();
        }
        private void Close_OnFinish(object sender, EventArgs e)
        {

            Navigation.PopModalAsync();
        }
        /// <summary>
        /// Returning true stops the page from closing on the hardware back button; the exit dialog
        /// decides instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OnBackButtonClicked();
            return true;
        }
        void OnBackButtonClicked()
        {
           ShowExitDialog();
        }
        /// <summary>
        /// Only close is re-enabled in OnAppearing; Mute and UnMute stay disabled after the page
        /// reappears.
        /// </summary>
        protected override void OnDisappearing()
        {
            close.IsEnabled = false;
            Mute.IsEnabled = false;
            UnMute.IsEnabled = false;
        }
        protected override void OnAppearing()
        {
            close.IsEnabled = true;
        }
        /// <summary>
        /// The button stays disabled while speech is playing so taps can't queue more speech.
        /// </summary>
        private async void Speak_Clicked(object sender, EventArgs e)
        {
            string text = Word.Text;
            Speak.IsEnabled = false;
            await Xamarin.Essentials.TextToSpeech.SpeakAsync(text);
            Speak.IsEnabled = true;
        }
        /// <summary>
        /// Called after every answer. For a wrong answer it plays the wrong sound when sound is on
        /// and shakes Word1F; for a right answer it plays the correct sound. It then waits one
        /// second so the feedback can be seen before the next question replaces it.
        /// </summary>
        private async void StartTimer()
        {
            NoSynonym = false;
            var assembly = typeof(App).GetTypeInfo().Assembly;
            if (scoring == 0)
            {
                if (SoundMode == "true")
                {
                    using Stream audioStream = assembly.GetManifestResourceStream("QuanoVel.Sounds.game sound wrong.wav");
                    var player = CrossSimpleAudioPlayer.Current;
                    player.Load(audioStream);
                    player.Play();
                }
                // Each move takes 50 ms and the swing narrows from 15 to 10 to 5 units, about 300
                // ms in all; TranslationX is set back to 0 afterwards so the frame ends in its
                // original place.
                var timeout = 50u;
                await Word1F.TranslateTo(-15, 0, timeout);
                await Word1F.TranslateTo(15, 0, timeout);
                await Word1F.TranslateTo(-10, 0, timeout);
                await Word1F.TranslateTo(10, 0, timeout);
                await Word1F.TranslateTo(-5, 0, timeout);
                await Word1F.TranslateTo(5, 0, timeout);
                Word1F.TranslationX = 0;
            }
            else if (scoring == 1 && SoundMode == "true")
            {
                using Stream audioStream = assembly.GetManifestResourceStream("QuanoVel.Sounds.game sound correct.wav");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(audioStream);
                player.Play();
            }
            await Task.Delay(1000);

            // QuestionNumber is 15 on the last question, so the final point is added and the
            // Result page opens instead of loading a sixteenth line.
            if(QuestionNumber > 14)
            {
                if (scoring == 1)
                {
                    score = score + 1;
                    scoring = 0;
                    Score.Text = score + "/15";
                }
                await Navigation.PushModalAsync(new Result(CurrentPractice, StageName, score));
            }
            else
            {
                if (scoring == 1)
                {
                    score = score + 1;
                    scoring = 0;
                }
                QuestionNumber = QuestionNumber + 1;
                Score.Text = score + "/15";
                StageQuestion.Text = "Question " + QuestionNumber;
                GetWords();
            }
        }
        /// <summary>
        /// Only a "Yes" answer starts the close animation; leaving the page happens in
        /// Close_OnFinish.
        /// </summary>
        private async void ShowExitDialog()
        {
            if (await DisplayAlert("Do you want to exit the Quiz?", "You will lose all your progress in this Quiz", "Yes", "No"))
            {
                close.Play();
            }
        }
        static readonly Random rng = new Random();
        /// <summary>
        /// Pairs each item with a random byte and sorts the items by those bytes. For example,
        /// bytes [200, 17, 90] with items [a, b, c] sort to [17, 90, 200] and give [b, c, a].
        /// </summary>
        public static List<string> Randomize(List<string> list)
        {
            
            byte[] randomBytes = new byte[list.Count];
            rng.NextBytes(randomBytes);
            string[] listArray = list.ToArray();
            // Array.Sort with a keys array reorders the items array in the same way as the keys.
            Array.Sort(randomBytes, listArray);
            return listArray.ToList();
        }
        /// <summary>
        /// Returns null when the file does not exist, so callers must handle a missing setting.
        /// </summary>
        public static async Task<string> ReadFileContent(string fileName, IFolder rootFolder)
        {
            var result = await rootFolder.CheckExistsAsync(fileName);
            string text = null;
            if (result == ExistenceCheckResult.FileExists)
            {
                var file = await rootFolder.GetFileAsync(fileName);
                text = await file.ReadAllTextAsync();
            }

            return text;
        }
        /// <summary>
        /// Saves the page title ("practice - stage") as the last practice for the given level,
        /// replacing any earlier file in that level's own folder.
        /// </summary>
        public async Task WriteLastPractice(int lvl)
        {
            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("LastPracticeLevel" + lvl, CreationCollisionOption.OpenIfExists);
            var file = await folder.CreateFileAsync("LastPracticeLevel" + lvl + ".txt", CreationCollisionOption.ReplaceExisting);

            await file.WriteAllTextAsync(PracticeName.Text);
        }
        private async Task ReadSelectedLevel()
        {
            IFolder rootfolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("SelectedLevel", CreationCollisionOption.OpenIfExists);
            string text = await ReadFileContent("SelectedLevel.txt", rootfolder);
            // "1" is checked before "2", so text containing both counts as level 1; text with
            // neither falls through to level 3.
            if (text.Contains("1"))
            {
                selectedLevel = "Level_1";
                await WriteLastPractice(1);
            }
            else if (text.Contains("2"))
            {
                selectedLevel = "Level_2";
                await WriteLastPractice(2);
            }
            else
            {
                selectedLevel = "Level_3";
                await WriteLastPractice(3);
            }
            GetWords();
        }
        /// <summary>
        /// Toggles between "true" and "false", swaps which icon is visible and plays it, then saves
        /// the new value.
        /// </summary>
        private void MuteUnMute_OnClick(object sender, EventArgs e)
        {
            if (SoundMode == "false")
            {
                Mute.IsVisible = false;
                UnMute.IsVisible = true;
                SoundMode = "true";
                UnMute.Play();
                // WriteSound is started without awaiting, so the handler returns before the file
                // is written.
                WriteSound();
            }
            else
            {
                Mute.IsVisible = true;
                UnMute.IsVisible = false;
                SoundMode = "false";
                Mute.Play();
                WriteSound();
            }
        }
        public async Task WriteSound()
        {
            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("SoundMode", CreationCollisionOption.OpenIfExists);
            var file = await folder.CreateFileAsync("SoundMode.txt", CreationCollisionOption.ReplaceExisting);

            await file.WriteAllTextAsync(SoundMode);
        }
        private async Task ReadSound()
        {
            IFolder rootfolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("SoundMode", CreationCollisionOption.OpenIfExists);
            string text = await ReadFileContent("SoundMode.txt", rootfolder);
            // With no stored file, sound defaults to on. Any stored text other than "false" shows
            // the UnMute icon.
            if (text == null)
            {
                SoundMode = "true";
            }
            else { SoundMode = text; }
            if (SoundMode == "false")
            {
                Mute.IsVisible = true;
                UnMute.IsVisible = false;
            }
            else
            {
                Mute.IsVisible = false;
                UnMute.IsVisible = true;
            }
        }
        /// <summary>
        /// Loads the embedded list for the chosen level and practice, for example
        /// "QuanoVel.Level_2.&lt;practice&gt;.txt", and shows the line for the current question.
        /// Each line is "word,synonym"; the text after the comma keeps any leading space.
        /// </summary>
        private void GetWords()
        {
            var assembly = typeof(Stage1).GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("QuanoVel." + selectedLevel + "." + CurrentPractice + ".txt");

            var reader = new StreamReader(stream);
            var text = reader.ReadToEnd();
            // Only the first 15 lines are used, one per question; a resource with fewer lines
            // throws here.
            List<string> wordsListStage = new List<string>
            {
                text.Split('\n')[0],
                text.Split('\n')[1],
                text.Split('\n')[2],
                text.Split('\n')[3],
                text.Split('\n')[4],
                text.Split('\n')[5],
                text.Split('\n')[6],
                text.Split('\n')[7],
                text.Split('\n')[8],
                text.Split('\n')[9],
                text.Split('\n')[10],
                text.Split('\n')[11],
                text.Split('\n')[12],
                text.Split('\n')[13],
                text.Split('\n')[14],
            };

            if (ShuffleMode == "On")
            {
                NewshuffledList = Randomize(wordsListStage);
                ShuffleMode = "Off";
            }

            currentLine = NewshuffledList[QuestionNumber - 1];
            Word.Text = currentLine.Split(',')[0];
            Word1.Text = currentLine.Split(',')[1];
            // A line such as "word, " gives " " as the synonym. In that case the other choices are
            // hidden and the point is awarded by a one-shot timer.
            if (Word1.Text == " " || Word1.Text == null)
            {
                NoSynonym = true;
                Random1.FontSize = 0;
                Word2F.IsVisible = false;
                Word3F.IsVisible = false;
                Word4F.IsVisible = false;
                Word1.Text = "No synonym!!";
                // Returning false makes the timer fire once, 500 ms after the question appears,
                // then it sets the point and moves on through StartTimer.
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () => {
                    scoring = scoring + 1;
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    StartTimer();
                    return false;
                });
            }
            else
            {
                // Places the choices in random order before filling the distractors, so the
                // synonym isn't always in the same spot.
                RandomRowFunc();
                GetRandomWords();
                Word2F.IsVisible = true;
                Word3F.IsVisible = true;
                Word4F.IsVisible = true;
            }

            // Long prompts get a smaller font: 17 or more characters use Large instead of Title;
            // answers switch to Medium at 15.
            if (Word.Text.Length >= 17)
            {
                Word.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                Word.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label));
            }

            if (Word1.Text.Length >= 15)
            {
                Word1.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                Word1.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            // Resets the highlight, the red text and the disabled state from the previous answer.
            // The "  X" added to a label is removed when GetRandomWords sets new text.
            Word1F.BackgroundColor = Color.White;
            Word1F.BorderColor = Color.Black;
            Word1F.IsEnabled = true;
            Word2F.IsEnabled = true;
            Word3F.IsEnabled = true;
            Word4F.IsEnabled = true;
            Word2.TextColor = Color.Black;
            Word3.TextColor = Color.Black;
            Word4.TextColor = Color.Black;

            reader.Dispose();
        }
        /// <summary>
        /// Takes one random line from each of three blocks of 1515 lines in AllWords.txt and shows
        /// the part after the first comma. rnd.Next excludes its upper bound, so the indexes range
        /// from 0 to 4544 and the file needs at least 4545 lines.
        /// </summary>
        private void GetRandomWords()
        {
            var assembly = typeof(Stage1).GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("QuanoVel.AllWords.AllWords.txt");

            var reader = new StreamReader(stream);
            var text = reader.ReadToEnd();

            var randomWord = text.Split('\n')[rnd.Next(0, 1515)];
            Word2.Text = randomWord.Split(',')[1];

            var randomWord1 = text.Split('\n')[rnd.Next(1515, 3030)];
            Word3.Text = randomWord1.Split(',')[1];

            var randomWord2 = text.Split('\n')[rnd.Next(3030, 4545)];
            Word4.Text = randomWord2.Split(',')[1];

            // A blank distractor or one equal to the synonym triggers a full redraw of all three;
            // the checks after it then see the new texts.
            if (Word2.Text == " " || Word2.Text == null || Word2.Text == Word1.Text)
            {
                GetRandomWords();
            }

            if (Word3.Text == " " || Word3.Text == null || Word3.Text == Word1.Text)
            {
                GetRandomWords();
            }

            if (Word4.Text == " " || Word4.Text == null || Word4.Text == Word1.Text)
            {
                GetRandomWords();
            }

            if (Word2.Text.Length >= 15)
            {
                Word2.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                Word2.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }

            if (Word3.Text.Length >= 15)
            {
                Word3.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                Word3.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }

            if (Word4.Text.Length >= 15)
            {
                Word4.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                Word4.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            reader.Dispose();
        }
        //RandomRow
        private void RandomRowFunc()
        {
            // Shuffles the values 0 to 3 and gives one to each of Random1 to Random4 as its
            // FontSize, so each run assigns them in a different order.
            var randomList = Randomize(new List<string> { "0", "1", "2", "3" });
            Random1.FontSize = Convert.ToInt32(randomList[0]);
            Random2.FontSize = Convert.ToInt32(randomList[1]);
            Random3.FontSize = Convert.ToInt32(randomList[2]);
            Random4.FontSize = Convert.ToInt32(randomList[3]);
        }
    }
}
