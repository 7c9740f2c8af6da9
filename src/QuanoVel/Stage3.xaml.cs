/*
 * Runs a fifteen-question multiple-choice vocabulary quiz in which each question is asked twice,
 * first for its "Arabic" answer and then for its "synonym" answer, giving 30 scorable parts.
 * ReadSelectedLevel picks the level from local storage and then calls GetWords. GetWords takes the
 * question list from an embedded resource and shuffles it once. It puts the correct answer in
 * Word1 and three distractors from GetRandomWords in Word2 to Word4. Tap handlers registered by
 * ClickFunc record right or wrong in scoring and call StartTimer, which gives feedback, adds to
 * score, flips PracticeMode, advances QuestionNumber and reloads, until the final part pushes the
 * Result page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PCLStorage;
using Plugin.SimpleAudioPlayer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Stage3 : ContentPage
    {
        /// <summary>
        /// Picks distractor line indexes in GetRandomWords; separate from the static rng that
        /// Randomize uses.
        /// </summary>
        readonly Random rnd = new Random();

        /// <summary>
        /// 1-based position in NewshuffledList, from 1 to 15; it only advances after the synonym
        /// part of a question.
        /// </summary>
        private int QuestionNumber = 1;
        /// <summary>
        /// The 15 question lines in shuffled order, built on the first GetWords call and reused so
        /// each question number keeps the same line.
        /// </summary>
        private List<string> NewshuffledList;
        /// <summary>
        /// Points earned so far, shown out of 30 because each of the 15 questions has two parts.
        /// </summary>
        private int score;
        /// <summary>
        /// 1 when the current part was answered correctly or auto-passed, 0 otherwise; StartTimer
        /// reads it to choose feedback, moves it into score and resets it.
        /// </summary>
        private int scoring;
        /// <summary>
        /// "On" until the list has been shuffled, then "Off" so later GetWords calls keep the same
        /// order.
        /// </summary>
        private string ShuffleMode  = "On";
        /// <summary>
        /// Chooses the answer field: "Arabic" uses field 2 of a line, any other value field 1;
        /// StartTimer alternates it.
        /// </summary>
        private string PracticeMode = "Arabic";
        private string currentLine;
        private string selectedLevel;
        /// <summary>
        /// Kept as text to match SoundMode.txt; StartTimer plays sounds only for the exact value
        /// "true".
        /// </summary>
        private string SoundMode = "true";
        /// <summary>
        /// True while the current part has no answer to choose, so a Word1F tap must not score; the
        /// delayed auto-pass in GetWords scores it instead.
        /// </summary>
        private bool NoSynonym = false;
        private readonly string CurrentPractice;
        private readonly string StageName;

        public Stage3(string practiceName,string stageName)
        {
            InitializeComponent();
            PracticeName.Text = practiceName + " - " + stageName;
            CurrentPractice = practiceName;
            StageName = stageName;
            // ReadSelectedLevel is asynchronous, so the first question appears when it reaches
            // GetWords, which can be after the constructor returns.
            App.ShowError(this, ReadSelectedLevel());
            ClickFunc();
            Score.Text = score + "/30";
            App.ShowError(this, ReadSound());
            StageQuestion.Text = "Question " + QuestionNumber;
        }
        
        /// <summary>
        /// Word1F always holds the correct answer and Word2F to Word4F hold distractors. Any tap
        /// disables all four frames so only one answer counts per part, and highlights Word1F so
        /// the right answer is shown even after a wrong pick.
        /// </summary>
        private void ClickFunc()
        {
            Word1F.GestureRecognizers.Add(new TapGestureRecognizer{
                Command = new Command(() =>
                {
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    // In a no-synonym part the auto-pass timer already adds to scoring and calls
                    // StartTimer, so a tap here must do neither.
                    if(NoSynonym == false)
                    { 
                        scoring++;
                        StartTimer();
                    }
            })});
            
            Word2F.GestureRecognizers.Add(new TapGestureRecognizer{
                Command = new Command(() =>
                {
                    // A wrong pick clears scoring; the red color is reset by GetWords on the next
                    // part and the "  X" suffix is replaced when GetRandomWords writes new text.
                    scoring = 0;
                    Word1F.BackgroundColor = Color.FromHex("#E7641A");
                    Word1F.BorderColor = Color.FromHex("#E7641A");
                    Word1F.IsEnabled = false;
                    Word2F.IsEnabled = false;
                    Word3F.IsEnabled = false;
                    Word4F.IsEnabled = false;
                    Word2.TextColor = Color.Red;
                    Word2.Text += "  X";
                    StartTimer();
                })});
            
            Word3F.GestureRecognizers.Add(new TapGestureRecognizer{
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
                    Word3.Text += "  X";
                    StartTimer();
                })});
            
            Word4F.GestureRecognizers.Add(new TapGestureRecognizer{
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
                    Word4.Text += "  X";
                    StartTimer();
                })});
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
        /// Returning true consumes the hardware back button, so the page stays open and the exit
        /// dialog is shown instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OnBackButtonClicked();
            return true;
        }

        private void OnBackButtonClicked()
        {
            ShowExitDialog();
        }

        protected override void OnDisappearing()
        {
            animationView.IsEnabled = false;
        }

        protected override void OnAppearing()
        {
            animationView.IsEnabled = true;
        }
        
        private async void Speak_Clicked(object sender, EventArgs e)
        {
            var text = Word.Text;
            // Disabling Speak until SpeakAsync finishes keeps repeated taps from starting
            // overlapping speech.
            Speak.IsEnabled = false;
            await Xamarin.Essentials.TextToSpeech.SpeakAsync(text);
            Speak.IsEnabled = true;
        }

        /// <summary>
        /// Called once per answered part; all answer frames stay disabled until GetWords re-enables
        /// them, so no second answer can arrive during the delay below.
        /// </summary>
        private async void StartTimer()
        {
            // Cleared so the next part starts normally; GetWords sets it again if that part has no
            // answer.
            NoSynonym = false;
            var assembly = typeof(App).GetTypeInfo().Assembly;
            if (scoring == 0)
            {
                if (SoundMode == "true")
                {
                    using var audioStream = assembly.GetManifestResourceStream("QuanoVel.Sounds.game sound wrong.wav");
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load(audioStream);
                    player.Play();
                }
                // Each TranslateTo step takes 50 ms, so the six steps shake Word1F with shrinking
                // amplitude 15, 10 and 5 over about 300 ms, drawing attention to the correct
                // answer.
                uint timeout = 50;
                await Word1F.TranslateTo(-15, 0, timeout);
                await Word1F.TranslateTo(15, 0, timeout);
                await Word1F.TranslateTo(-10, 0, timeout);
                await Word1F.TranslateTo(10, 0, timeout);
                await Word1F.TranslateTo(-5, 0, timeout);
                await Word1F.TranslateTo(5, 0, timeout);
                Word1F.TranslationX = 0;
            }
            else if(scoring == 1)
            {
                if (SoundMode == "true")
                {
                    using var audioStream = assembly.GetManifestResourceStream("QuanoVel.Sounds.game sound correct.wav");
                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                    player.Load(audioStream);
                    player.Play();
                }
            }
            // A one-second pause lets the feedback be seen before the next part loads.
            await Task.Delay(1000);
            // The last scorable part is the synonym part of question 15: after question 15's
            // Arabic part, PracticeMode becomes "synonym" with QuestionNumber still 15, and that
            // answer ends the quiz instead of loading a 16th line.
            if (QuestionNumber >= 15 & PracticeMode == "synonym")
            {
                if (scoring == 1)
                {
                    score++;
                    scoring = 0;
                    Score.Text = score + "/30";
                }
                await Navigation.PushModalAsync(new Result(CurrentPractice, StageName, score));
            }
            else
            {
                if (scoring == 1)
                {
                    score++;
                    scoring = 0;
                }

                Score.Text = score + "/30";
                // Arabic goes to synonym on the same question, synonym goes to Arabic on the next,
                // e.g. Q3 Arabic, Q3 synonym, Q4 Arabic.
                if (PracticeMode == "Arabic")
                {
                    PracticeMode = "synonym";
                }
                else
                {
                    PracticeMode = "Arabic";
                    QuestionNumber++;
                }

                StageQuestion.Text = "Question " +  QuestionNumber;
                GetWords();
            }
        }

        /// <summary>
        /// Confirming only plays animationView; nothing here pops the page.
        /// </summary>
        private async void ShowExitDialog()
        {
            if (await DisplayAlert("Do you want to exit the Quiz?", "You will lose all your progress in this Quiz", "Yes", "No"))
                animationView.Play();
        }
        
        private static readonly Random rng = new Random();

        /// <summary>
        /// Random bytes act as sort keys and Array.Sort reorders the item array with them. E.g.
        /// items {"0","1","2","3"} with keys {200,17,90,40} become {"1","3","2","0"}. Equal keys
        /// leave the order of those items to the sort. The input list is unchanged because ToArray
        /// copies it.
        /// </summary>
        public static List<string> Randomize(List<string> list)
        {
            // Set up an array that matches the number of items in the list
            byte[] randomArray = new byte[list.Count];

            // Fill it with random bytes
            rng.NextBytes(randomArray);

            // Sort the list of items based on their matching byte - resulting in random order.
            string[] arr = list.ToArray();

            Array.Sort(randomArray, arr);

            return arr.ToList();
        }

        /// <summary>
        /// Returns null when fileName is not an existing file, so callers must handle null.
        /// </summary>
        public static async Task<string> ReadFileContent(string fileName, IFolder rootFolder)
        {
            ExistenceCheckResult doesFileExist = await rootFolder.CheckExistsAsync(fileName);
            string content = null;

            // if the file already exists read the content
            if (doesFileExist == ExistenceCheckResult.FileExists)
            {
                content = await (await rootFolder.GetFileAsync(fileName)).ReadAllTextAsync();
            }
            return content;
        }
        
        /// <summary>
        /// Overwrites the per-level file with the page title, in the form "practice - stage", so it
        /// holds only the latest practice for that level.
        /// </summary>
        public async Task WriteLastPractice(int lvl)
        {
            IFolder rootFolder = await FileSystem.Current.LocalStorage
                .CreateFolderAsync("LastPracticeLevel"+lvl,
                    CreationCollisionOption.OpenIfExists);
            IFile file = await rootFolder.CreateFileAsync("LastPracticeLevel" + lvl + ".txt",
                CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(PracticeName.Text);
        }
        
        /// <summary>
        /// The checks run in order, so text containing both "1" and "2" gives Level_1, and text
        /// with neither gives Level_3. GetWords comes last because the resource name is built from
        /// selectedLevel.
        /// </summary>
        private async Task ReadSelectedLevel()
        {
            IFolder rootFolder = await FileSystem.Current.LocalStorage
                .CreateFolderAsync("SelectedLevel",
                    CreationCollisionOption.OpenIfExists);

            var text = await ReadFileContent("SelectedLevel.txt", rootFolder);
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
        /// Shows the view for the new state, plays its animation and writes the new value to
        /// SoundMode.txt.
        /// </summary>
        private void MuteUnMute_OnClick(object sender, EventArgs e)
        {
            if (SoundMode == "false")
            {
                Mute.IsVisible = false;
                UnMute.IsVisible = true;
                SoundMode = "true";
                UnMute.Play();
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
            IFolder rootFolder = await FileSystem.Current.LocalStorage
                .CreateFolderAsync("SoundMode",
                    CreationCollisionOption.OpenIfExists);
            IFile file = await rootFolder.CreateFileAsync("SoundMode.txt",
                CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(SoundMode);
        }

        /// <summary>
        /// A missing file means "true". Only the exact text "false" shows Mute; any other stored
        /// text shows UnMute.
        /// </summary>
        private async Task ReadSound()
        {
            
            IFolder rootFolder = await FileSystem.Current.LocalStorage
                .CreateFolderAsync("SoundMode",
                    CreationCollisionOption.OpenIfExists);

            var text = await ReadFileContent("SoundMode.txt", rootFolder);

            if (text == null)
            {
                SoundMode = "true";
            }
            else
            {
                SoundMode = text;
            }
            
                if(SoundMode == "false")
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
        
        private void GetWords()
        {
            var assembly = typeof(Stage1).GetTypeInfo().Assembly;
            // With selectedLevel "Level_2" and practice "P" the resource read is
            // "QuanoVel.Level_2.P.txt".
            var stream = assembly.GetManifestResourceStream("QuanoVel." + selectedLevel + "." + CurrentPractice + ".txt");
            StreamReader streamReader = new StreamReader(stream);
            string fileContents = streamReader.ReadToEnd();
            List<string> wordsListStage = new List<string>();
            // Only the first 15 lines are used, one per question, so the resource needs at least
            // 15 lines.
            wordsListStage.Add(fileContents.Split('\n')[0]);
            wordsListStage.Add(fileContents.Split('\n')[1]);
            wordsListStage.Add(fileContents.Split('\n')[2]);
            wordsListStage.Add(fileContents.Split('\n')[3]);
            wordsListStage.Add(fileContents.Split('\n')[4]);
            wordsListStage.Add(fileContents.Split('\n')[5]);
            wordsListStage.Add(fileContents.Split('\n')[6]);
            wordsListStage.Add(fileContents.Split('\n')[7]);
            wordsListStage.Add(fileContents.Split('\n')[8]);
            wordsListStage.Add(fileContents.Split('\n')[9]);
            wordsListStage.Add(fileContents.Split('\n')[10]);
            wordsListStage.Add(fileContents.Split('\n')[11]);
            wordsListStage.Add(fileContents.Split('\n')[12]);
            wordsListStage.Add(fileContents.Split('\n')[13]);
            wordsListStage.Add(fileContents.Split('\n')[14]);
            if (ShuffleMode == "On")
            {
                NewshuffledList = Randomize(wordsListStage);
                ShuffleMode = "Off";
            }
            // QuestionNumber 1 maps to index 0 and 15 to index 14.
            currentLine = NewshuffledList[QuestionNumber - 1];
            
            // Lines are comma separated: field 0 is the prompt, field 1 the synonym answer and
            // field 2 the Arabic answer.
            Word.Text = currentLine.Split(',')[0];
            if (PracticeMode == "Arabic")
            {
                Word1.Text = currentLine.Split(',')[2];
            }
            else
            {
                Word1.Text = currentLine.Split(',')[1];
            }
            
            // A single space in the answer field marks a part with no answer; the part is then
            // passed automatically.
            if (Word1.Text == " " || Word1.Text == null)
            {
                NoSynonym = true;
                Random1.FontSize = 0;
                Word2F.IsVisible = false;
                Word3F.IsVisible = false;
                Word4F.IsVisible = false;
                Word1.Text = "No synonym!!";
                // The callback returns false, so it runs once, 500 ms later. This is after the
                // resets at the end of this method, so its disabling and orange highlight stay in
                // place.
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    scoring += 1;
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
                RandomRowFunc();
                GetRandomWords();
                Word2F.IsVisible = true;
                Word3F.IsVisible = true;
                Word4F.IsVisible = true;
            }
            
            // Long prompts of 17 or more characters get a smaller font; answers switch size at 15.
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
            
            // Undoes the highlight, disabling and red text left by the previous part.
            Word1F.BackgroundColor = Color.White;
            Word1F.BorderColor = Color.Black;
            Word1F.IsEnabled = true;
            Word2F.IsEnabled = true;
            Word3F.IsEnabled = true;
            Word4F.IsEnabled = true;
            Word2.TextColor = Color.Black;
            Word3.TextColor = Color.Black;
            Word4.TextColor = Color.Black;
            streamReader.Dispose();
        }

        private void GetRandomWords()
        {
            var assembly = typeof(Stage1).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream("QuanoVel.AllWords.AllWords.txt");
            StreamReader streamReader = new StreamReader(stream);
            string fileContents = streamReader.ReadToEnd();
            string random1 = fileContents.Split('\n')[rnd.Next(0, 1515)];
            string random2 = fileContents.Split('\n')[rnd.Next(1515, 3030)];
            string random3 = fileContents.Split('\n')[rnd.Next(3030, 4545)];
            
                if(PracticeMode == "Arabic")
                {
                    Word2.Text = random1.Split(',')[2];
                    Word3.Text = random2.Split(',')[2];
                    Word4.Text = random3.Split(',')[2];
                }
                else
                {
                    Word2.Text = random1.Split(',')[1];
                    Word3.Text = random2.Split(',')[1];
                    Word4.Text = random3.Split(',')[1];
                }
            
            // A blank, null or correct-answer distractor redraws all three by recursion. The
            // recursive call checks its own draw, so the later checks here see values that already
            // pass; redrawing repeats until one draw passes.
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
            
            streamReader.Dispose();
        }

        /// <summary>
        /// Gives Random1 to Random4 a shuffled permutation of 0 to 3 as FontSize; e.g.
        /// {"2","0","3","1"} gives 2, 0, 3 and 1.
        /// </summary>
        private void RandomRowFunc()
        {
            var Random = Randomize(new List<string> { "0","1","2", "3" });
            Random1.FontSize = Convert.ToInt32(Random[0]);
            Random2.FontSize = Convert.ToInt32(Random[1]);
            Random3.FontSize = Convert.ToInt32(Random[2]);
            Random4.FontSize = Convert.ToInt32(Random[3]);
        }
    }
}
