/*
 * A flash-card practice page that shows fifteen words from an embedded text resource, one at a
 * time and in a shuffled order. On construction it wires tap handlers, then asynchronously reads
 * the saved level, records this practice as the last one for that level, and loads the first card.
 * GetWords rebuilds the card from the shared fields selectedLevel, WordNow and NewshuffledList.
 * The Next and Previous handlers move WordNow between 1 and 15 and call GetWords again. Tapping
 * the card flips it between its English side and its synonym and Arabic side, and the back button
 * closes the page only after an animation finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using PCLStorage;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Practices : ContentPage
    {
        private static readonly Random rng = new Random();
        /// <summary>
        /// True while the card shows its back face (synonym and Arabic); GetWords resets it to
        /// false for each new word.
        /// </summary>
        private bool Turn;
        /// <summary>
        /// "On" until the first GetWords call shuffles the list, then "Off", so every later call
        /// reuses the same order.
        /// </summary>
        private string ShuffleMode = "On";
        List<string> NewshuffledList;
        /// <summary>
        /// One-based position of the current card, kept between 1 and 15 by the enabling of the
        /// Next and Previous buttons.
        /// </summary>
        private int WordNow = 1;
        private string EnglishWord;
        private string ArabicWord;
        private string SynonymWord;
        private string selectedLevel;
        private int Next;
        public Practices(string practiceName)
        {
            InitializeComponent();
            ClickFunc();
            PracticeName.Text = practiceName;
            WordNumber.Text = WordNow.ToString() + "/15";
            // ReadSelectedLevel sets selectedLevel before it calls GetWords, so the first card
            // appears only after the level file has been read.
            App.ShowError(this, ReadSelectedLevel());
        }
        private async Task FlipButton()
        {
            // Each half of the flip lasts 400 milliseconds.
            var timeout = 400u;
            // Disabling Word1 makes the tap handlers ignore taps while the first half of the turn
            // runs.
            Word1.IsEnabled = false;
            await Word1.RotateYTo(-90, timeout);
            // Jumping from -90 to -270 puts the card edge-on again, so the rotation to -360 looks
            // like the second half of one continuous turn.
            Word1.RotationY = -(90 + 180);
            if (Turn == false)
            {
                WordEng.IsVisible = false;
                // The English synonym is hidden when it is null, a single space, or the same as
                // the English word; the Arabic label then loses its 60-unit bottom margin.
                if (WordSynEN.Text == null || WordSynEN.Text == " " || WordSynEN.Text == WordEng.Text)
                {
                    WordSynEN.IsVisible = false;
                    WordSynAR.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    WordSynEN.IsVisible = true;
                    WordSynAR.Margin = new Thickness(0, 0, 0, 60);
                }
                WordSynAR.IsVisible = true;
                Turn = true;
                Word1.IsEnabled = true;
            }
            else
            {
                WordEng.IsVisible = true;
                WordSynEN.IsVisible = false;
                WordSynAR.IsVisible = false;
                Turn = false;
                Word1.IsEnabled = true;
            }
            await Word1.RotateYTo(-360, timeout);
            Word1.RotationY = 0;
        }
        private void ClickFunc()
        {
            WordEng.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The IsEnabled check stops a new flip from starting while the first half of a
                    // turn is still running.
                    if (Word1.IsEnabled)
                    {
                        FlipButton();
                    }
                }
                )
            });

            WordSynAR.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (Word1.IsEnabled)
                    {
                        FlipButton();
                    }
                }
                )
            });
            WordSynEN.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (Word1.IsEnabled)
                    {
                        FlipButton();
                    }
                }
                )
            });
            NWFrame.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Tapping the frame around a disabled Next button (the last card) shows the
                    // no-more-words alert.
                    if (!NextWord.IsEnabled)
                    {
                        ShowWordDialog();
                    }
                }
                )
            });
            PWFrame.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The same alert is shown at the first card, where Previous is disabled.
                    if (!PreviousWord.IsEnabled)
                    {
                        ShowWordDialog();
                    }
                }
                )
            });
        }

        private async void ShowWordDialog()
        {
            await DisplayAlert("Alert!", "There is no more Words", "Ok");
        }

        private async void Speak_Clicked(object sender, EventArgs e)
        {
            string toSpeak = "";

            // The front face speaks the English word; the back face speaks the synonym if it is
            // not blank, and otherwise falls back to the English word.
            if (WordEng.IsVisible)
            {
                toSpeak = WordEng.Text;
            }
            else if (WordSynEN.Text != " " && WordSynEN.Text != null)
            {
                // A synonym holding a backslash is read as two alternatives, so "big\large" is
                // spoken as "big or large"; only the first two parts are used.
                if (WordSynEN.Text.Contains(@"\"))
                {
                    var str1 = WordSynEN.Text.Split('\\')[0];
                    var str2 = WordSynEN.Text.Split('\\')[1];
                    toSpeak = str1 + " or " + str2;
                }
                else
                {
                    toSpeak = WordSynEN.Text;
                }

            }
            else
            {
                toSpeak = WordEng.Text;
            }
            // Speak stays disabled until speech completes, so presses cannot queue more speech.
            Speak.IsEnabled = false;
            await TextToSpeech.SpeakAsync(toSpeak);
            Speak.IsEnabled = true;
        }
        private void NextWord_Clicked(object sender, EventArgs e)
        {
            Next = -1;
            // Moving from 14 to 15 loads the last card and disables NextWord.
            WordNow = WordNow + 1;
            GetWords();
            if (WordNow > 1)
            {
                PreviousWord.IsEnabled = true;
            }
            else
            {
                PreviousWord.IsEnabled = false;
            }
            if (WordNow >= 15)
            {
                NextWord.IsEnabled = false;
            }
            else
            {
                NextWord.IsEnabled = true;
            }
        }
        private void PreviousWord_Clicked(object sender, EventArgs e)
        {
            Next = -1;
            // Moving from 2 to 1 disables PreviousWord and keeps NextWord enabled.
            WordNow = WordNow - 1;
            GetWords();
            if (WordNow <= 1)
            {
                PreviousWord.IsEnabled = false;
            }
            else
            {
                PreviousWord.IsEnabled = true;
            }
            if (WordNow < 15)
            {
                NextWord.IsEnabled = true;
            }
            else
            {
                NextWord.IsEnabled = false;
            }
        }
        private void GetWords()
        {
            var assembly = typeof(Practices).GetTypeInfo().Assembly;
            // The resource name is built from the level and the practice title, for example
            // "QuanoVel.Level_2.<practice>.txt".
            Stream stream = assembly.GetManifestResourceStream("QuanoVel." + selectedLevel + "." + PracticeName.Text + ".txt");
            string text = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            // Only the first fifteen lines of the resource are used as cards; any lines after them
            // are ignored.
            List<string> list = new List<string>();
            list.Add(text.Split('\n')[0]);
            list.Add(text.Split('\n')[1]);
            list.Add(text.Split('\n')[2]);
            list.Add(text.Split('\n')[3]);
            list.Add(text.Split('\n')[4]);
            list.Add(text.Split('\n')[5]);
            list.Add(text.Split('\n')[6]);
            list.Add(text.Split('\n')[7]);
            list.Add(text.Split('\n')[8]);
            list.Add(text.Split('\n')[9]);
            list.Add(text.Split('\n')[10]);
            list.Add(text.Split('\n')[11]);
            list.Add(text.Split('\n')[12]);
            list.Add(text.Split('\n')[13]);
            list.Add(text.Split('\n')[14]);
            if (ShuffleMode == "On")
            {
                // The shuffle happens only once, so going forward and back moves through the same
                // order.
                NewshuffledList = Randomize(list);
                ShuffleMode = "Off";
            }
            // WordNow is one-based, so card 1 is list index 0.
            var SelectedWord = NewshuffledList[WordNow - 1];

            // Each line holds comma-separated fields in the order English, English synonym,
            // Arabic.
            EnglishWord = SelectedWord.Split(',')[0];
            SynonymWord = SelectedWord.Split(',')[1];
            ArabicWord = SelectedWord.Split(',')[2];

            WordEng.Text = EnglishWord;
            WordEng.IsVisible = true;
            Word1.IsVisible = true;
            // Each new word starts face-up and unrotated, whatever state the previous card was
            // left in.
            Word1.RotationY = 0;
            Word1.IsEnabled = true;
            WordSynAR.Text = ArabicWord;
            WordSynAR.IsVisible = false;
            WordSynEN.Text = SynonymWord;
            WordSynEN.IsVisible = false;
            WordNumber.Text = WordNow.ToString() + "/15";

            // A text of 17 or more characters drops to a smaller named size so it fits the card.
            if (WordEng.Text.Length >= 17)
            {
                WordEng.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            else
            {
                WordEng.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label));
            }
            if (WordSynAR.Text.Length >= 17)
            {
                WordSynAR.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                WordSynAR.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            if (WordSynEN.Text.Length >= 17)
            {
                WordSynEN.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                WordSynEN.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            }
            Turn = false;
            stream.Dispose();
        }
        /// <summary>
        /// Shuffles by pairing each item with a random byte and sorting the items by those bytes.
        /// For example, bytes 200, 5 and 90 for items a, b and c give b, c, a. An empty list comes
        /// back empty.
        /// </summary>
        public static List<string> Randomize(List<string> list)
        {
            byte[] randomBytes = new byte[list.Count];
            rng.NextBytes(randomBytes);
            string[] listArray = list.ToArray();
            // Array.Sort reorders listArray in step with the sorted randomBytes keys.
            Array.Sort(randomBytes, listArray);
            return listArray.ToList();
        }

        private void WordFlip(object sender, EventArgs e)
        {
            if (Word1.IsEnabled)
            {
                FlipButton();
            }
        }

        protected override void OnDisappearing()
        {
            animationView.IsEnabled = false;
        }

        protected override void OnAppearing()
        {
            animationView.IsEnabled = true;
        }

        /// <summary>
        /// Returning true consumes the hardware back press; the page is closed later, when the
        /// animation finishes.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OnBackButtonClicked();
            return true;
        }

        void OnBackButtonClicked()
        {
            animationView.Play();
        }
        void AnimationView_OnClick(object sender, EventArgs e)
        {
            animationView.Play();
        }

        void AnimationView_OnFinish(object sender, EventArgs e)
        {
            // The modal page is popped only here, after the back animation has played.
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Stores the practice title in
        /// LastPracticeLevel&lt;lvl&gt;/LastPracticeLevel&lt;lvl&gt;.txt in local storage, so level
        /// 2 writes LastPracticeLevel2/LastPracticeLevel2.txt, replacing the file each time.
        /// </summary>
        public async Task WriteLastPractice(int lvl)
        {
            IFolder pathFolder = await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync("LastPracticeLevel" + lvl, CreationCollisionOption.OpenIfExists);
            IFile file = await pathFolder.CreateFileAsync("LastPracticeLevel" + lvl+".txt", CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(PracticeName.Text);
        }
        private async Task ReadSelectedLevel()
        {
            // OpenIfExists reuses the folder if it is already there instead of failing.
            var folder = await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync("SelectedLevel", CreationCollisionOption.OpenIfExists);
            var result = await ReadFileContent("SelectedLevel.txt", folder);
            // "1" is checked before "2", so content such as "12" selects Level_1, and content
            // holding neither digit selects Level_3.
            if (result.Contains("1"))
            {
                selectedLevel = "Level_1";
                await WriteLastPractice(1);
            }
            else if (result.Contains("2"))
            {
                selectedLevel = "Level_2";
                await WriteLastPractice(2);
            }
            else
            {
                selectedLevel = "Level_3";
                await WriteLastPractice(3);
            }
            // GetWords needs selectedLevel, so it runs only after the level is chosen.
            GetWords();
        }
        /// <summary>
        /// Returns the text of the named file in rootFolder, or null when no file with that name
        /// exists.
        /// </summary>
        public static async Task<string> ReadFileContent(string fileName, IFolder rootFolder)
        {
            ExistenceCheckResult existenceResult = await rootFolder.CheckExistsAsync(fileName);
            string text = null;

            if (existenceResult == ExistenceCheckResult.FileExists)
            {
                // retrieve the file directly
                IFile file = await rootFolder.GetFileAsync(fileName);

                // read the file contents
                text = await file.ReadAllTextAsync();
            }
            return text;
        }
    }
}
