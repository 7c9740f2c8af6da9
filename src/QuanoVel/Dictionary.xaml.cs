/*
 * Shows a searchable three-column word list (English, synonym, Arabic) read from an embedded text
 * resource, and moves between modal pages. Pressing search, clearing the search box or scrolling
 * to the bottom clears the grid innerG, resets Skip and calls GetWords. GetWords rereads the whole
 * resource, keeps distinct matching lines up to limit, and rebuilds the grid from nothing.
 * keyWord, limit and Skip are shared between the handlers and GetWords, so each caller sets them
 * before the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dictionary : ContentPage
    {
        string EnglishWord;
        string ArabicWord;
        string SynonymWord;
        /// <summary>
        /// Once set, GetWords ignores every remaining line, so it must be false when GetWords
        /// starts or no rows are found.
        /// </summary>
        bool Skip = false;
        bool repeated = false;
        /// <summary>
        /// Lowercase filter text; the empty string matches every line because any string contains
        /// it.
        /// </summary>
        string keyWord = "";
        /// <summary>
        /// Cap on distinct rows shown; it grows by 25 each time the list is scrolled to the bottom.
        /// </summary>
        int limit = 25;
        public Dictionary()
        {
            InitializeComponent();
            innerG.Children.Clear();
            Skip = false;
            repeated = false;
            GetWords();
        }
        private void DictionaryList_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Largest reachable scroll offset, e.g. a content height of 2000 minus a visible
            // height of 600 gives 1400.
            double maxHeight = DictionaryList.ContentSize.Height - DictionaryList.Height;
            Console.WriteLine($"Scrolled to pos {e.ScrollY}, max: {maxHeight}");
            // At the bottom the list is rebuilt with a larger cap rather than appended to, so
            // after the first scroll (limit 25 to 50) rows 0 to 49 are all redrawn.
            if (maxHeight <= e.ScrollY)
            {
                limit += 25;
                innerG.Children.Clear();
                Skip = false;
                GetWords();
            }
        }
        private void DictionarySearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar searchBar = (SearchBar)sender;
            // Only clearing the box acts here, restoring the unfiltered first 25 rows; typed text
            // waits for the search button.
            if (searchBar.Text.Length == 0)
            {
                keyWord = "";
                innerG.Children.Clear();
                Skip = false;
                repeated = false;
                limit = 25;
                GetWords();
            }
        }
        private void DictionarySearchBar_Pressed(object sender, EventArgs e)
        {
            // Lowercased because GetWords tests against each lowercased line, which makes the
            // search case-insensitive.
            keyWord = DictionarySearchBar.Text.ToLower();
            innerG.Children.Clear();
            Skip = false;
            repeated = false;
            limit = 25;
            GetWords();
        }
        public List<string> ArabicGroups = new List<string>() { "Arabic"};
        public class DataObject
        {
            public string EnglishWord { get; set; }
            public string SynonymWord { get; set; }
            public string ArabicWord { get; set; }
        }
        private void GetWords()
        {
            // The resource is reread and split on each call; each line is read as English, synonym
            // and Arabic separated by commas.
            StreamReader reader = new StreamReader(this.GetType().GetTypeInfo().Assembly.GetManifestResourceStream("QuanoVel.AllWords.AllWords.txt"));
            string[] allTheLines = reader.ReadToEnd().Split('\n');
            reader.Dispose();
            List<DataObject> Found = new List<DataObject> ();
            foreach(string line in allTheLines)
            {
                // The whole line is tested, so keyWord can match any of the three fields.
                if (line.ToLower().Contains(keyWord) && Skip == false)
                {
                    EnglishWord = line.Split(',')[0];
                    SynonymWord = line.Split(',')[1];
                    ArabicWord = line.Split(',')[2];
                    if (Found.Count == 0)
                    {
                        Found.Add(new DataObject { EnglishWord = EnglishWord, SynonymWord = SynonymWord, ArabicWord = ArabicWord });
                    }
                    else
                    {
                        repeated = false;
                        // Linear scan over every row kept so far; a line is dropped only when all
                        // three fields equal an earlier row.
                        foreach (var word in Found)
                        {
                            Console.WriteLine($"{EnglishWord} / {word.EnglishWord}");
                            if (EnglishWord == word.EnglishWord && SynonymWord == word.SynonymWord && ArabicWord == word.ArabicWord)
                            {
                                repeated = true;
                            }
                        }
                        if (!repeated)
                        {
                            Found.Add(new DataObject { EnglishWord = EnglishWord, SynonymWord = SynonymWord, ArabicWord = ArabicWord });
                            repeated = false;
                        }
                    }
                    // Reaching the cap stops further matching, though the remaining lines are
                    // still iterated.
                    if (Found.Count >= limit)
                    {
                        Skip = true;
                    }
                }
            }
            Console.WriteLine($"GetWords activated : {keyWord} : {limit} : {Found.Count}");
            this.DictionaryList.IsVisible = true;
            if (Found.Count != 0)
            {
                // Each row i uses five grid columns: English in 0, synonym in 2, Arabic in 4, with
                // thin orange separators in 1 and 3.
                for (int i = 0; i < Found.Count; i++)
                {
                    innerG.Children.Add(new Label { Text = Found[i].EnglishWord, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center }, 0, i);
                    innerG.Children.Add(new BoxView { WidthRequest = 1, BackgroundColor = Color.FromHex("#E7641A"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.FillAndExpand }, 1, i);
                    innerG.Children.Add(new Label { Text = Found[i].SynonymWord, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center}, 2, i);
                    innerG.Children.Add(new BoxView { WidthRequest = 1, BackgroundColor = Color.FromHex("#E7641A"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.FillAndExpand }, 3, i);
                    innerG.Children.Add(new Label { Text = Found[i].ArabicWord, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center}, 4, i);
                }
            }
            else
            {
                // Placed in the middle column of the first row.
                innerG.Children.Add(new Label { Text = "Not found!", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center }, 2, 0);
            }
        }
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            OnBackButtonClicked();
            // Returning true marks the back press as handled, so only the navigation below runs.
            return true;
        }
        private void OnBackButtonClicked()
        {
            // Replaces this modal with a new MainPage; neither navigation task is awaited.
            Navigation.PopModalAsync();
            Navigation.PushModalAsync(new MainPage());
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
            // Opens level selection on top of this page once the animation started by a click
            // finishes.
            Navigation.PushModalAsync(new SelectLevel());
        }
    }
}
