/*
 * Tests the practice list, flash cards, quizzes, result page and dictionary against the rows of
 * the word list embedded in the app assembly. Each row is split on commas: field 0 is the English
 * word, and fields 1 and 2 are the values the quiz and flash cards show for it. Helpers find the
 * row for a shown word, build score files, answer quizzes and wait for the next question.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace QuanoVel.Tests
{
    public class WordsTests : PhoneTest
    {
        /// <summary>
        /// Read once for the test class from the embedded resource and split into rows on newline.
        /// </summary>
        static readonly string[] AllWords = new StreamReader(typeof(App).Assembly
            .GetManifestResourceStream("QuanoVel.AllWords.AllWords.txt")).ReadToEnd().Split('\n');

        /// <summary>
        /// First throws when no row starts with the given word, so a shown word missing from the
        /// list fails the test.
        /// </summary>
        static string[] Line(string english) => AllWords.Select(l => l.Split(',')).First(f => f[0] == english);

        /// <summary>
        /// Builds a score file of 100 comma-terminated entries: the given first entry, then 99
        /// entries of 0/0/0.
        /// </summary>
        static string Scores(string first) => first + "," + string.Concat(Enumerable.Repeat("0/0/0,", 99));

        void OpenLevel1()
        {
            Start();
            Run("tap StartImg", "tap Level1");
        }

        /// <summary>Answers every question with the right answer (Word1), or waits where the word has no synonym.</summary>
        void AnswerAll(int questions)
        {
            for (var q = 0; q < questions; q++)
            {
                var word = Line(Text("Word"));
                if (Text("Word1") != "No synonym!!")
                {
                    // Either field may be the right answer, because Stage 3 asks for both the
                    // meaning and the synonym of each word.
                    Assert.Contains(Text("Word1"), new[] { word[1], word[2] });
                    Run("tap Word1F");
                }
                // A question showing No synonym!! gets no tap; the tests still expect full scores,
                // so such a question counts as right.
                NextQuestion();
            }
        }

        /// <summary>Lets the quiz move on: the answers are disabled until the next question shows.</summary>
        void NextQuestion()
        {
            Run("wait 0.6");
            // Polls in 0.1 second steps, at most 30 times, until Word1F is enabled or is no longer
            // a Frame on screen, as on the result page. The longest wait is 0.6 + 3.0 = 3.6
            // seconds.
            for (var i = 0; i < 30 && Phone.Find("Word1F") is Frame answer && !answer.IsEnabled; i++) Run("wait 0.1");
        }

        [Fact]
        public void PracticeListShowsPractices1To10WithTheirBestScores()
        {
            Save("Level_1-practices-Score", Scores("3/4/5"));
            Start();
            var screen = Run("tap StartImg", "tap Level1");
            Assert.Contains("Label \"Practice 10\"", screen);
            Assert.DoesNotContain("Practice 11", screen);
            // The closing quote keeps the match off Practice 10, and the 400 characters are taken
            // to cover practice 1's labels.
            var practice1 = screen.Substring(screen.IndexOf("Practice 1\""), 400);
            Assert.Contains("Label \"3/15\"", practice1);
            Assert.Contains("Label \"4/15\"", practice1);
            Assert.Contains("Label \"5/30\"", practice1);
            // The entry 3/4/5 shows as 3/15, 4/15 and 5/30, and the result is their sum, 3 + 4 + 5
            // = 12.
            Assert.Contains("Label \"Your Result is: 12\"", practice1);
            Assert.StartsWith("== Stage2", Run("tap Practice1Stage2"));
        }

        [Fact]
        public void FlashCardsShowTheFifteenWordsAndFlip()
        {
            OpenLevel1();
            Run("tap Practice 1");
            // Practice 1 is expected to hold the first 15 rows of the word list.
            var practice = AllWords.Take(15).Select(l => l.Split(',')[0]).ToList();
            var seen = new List<string> { Text("WordEng") };
            var word = Line(seen[0]);
            Run("tap WordEng");
            Assert.Null(Phone.Find("WordEng"));
            Assert.Equal(word[2], Text("WordSynAR"));
            Assert.Equal(word[1], Text("WordSynEN"));
            Run("tap Speak");
            // Backslashes in field 1 are read out as or.
            Assert.Equal("speak " + word[1].Replace("\\", " or "), Phone.Messages.Last());
            Run("tap WordSynAR");
            Assert.Equal(word[0], Text("WordEng"));
            for (var i = 2; i <= 15; i++)
            {
                Run("tap NextWord");
                seen.Add(Text("WordEng"));
            }
            // Sorting both lists checks that the same words were shown, in any order.
            Assert.Equal(practice.OrderBy(w => w), seen.OrderBy(w => w));
            Assert.Equal("15/15", Text("WordNumber"));
            Assert.Contains("[alert] Alert!: There is no more Words [Ok]", Run("tap NWFrame"));
            Assert.StartsWith("== PracticePage", Run("answer Ok", "tap animationView"));
        }

        [Fact]
        public void Stage1AllRightAnswersScore15AndOpenTheResult()
        {
            OpenLevel1();
            Run("tap Practice1Stage1");
            AnswerAll(15);
            Assert.StartsWith("== Result", Phone.Screen());
            Assert.Equal("Your New Best Result is: 15/15", Text("Results"));
            Assert.Contains("sound 844 bytes", Phone.Messages);
            Assert.Equal(Scores("15/0/0"), Saved("Level_1-practices-Score"));
        }

        [Fact]
        public void Stage2CountsAWordWithoutSynonymByItself()
        {
            OpenLevel1();
            Run("tap Practice2Stage2");
            AnswerAll(15);
            Assert.Equal("Your New Best Result is: 15/15", Text("Results"));
        }

        [Fact]
        public void Stage3AsksEachWordForItsMeaningAndItsSynonym()
        {
            OpenLevel1();
            Run("tap Practice1Stage3");
            AnswerAll(30);
            Assert.Equal("Your New Best Result is: 30/30", Text("Results"));
        }

        [Fact]
        public void QuizMarksAWrongAnswerAndScoresNothing()
        {
            OpenLevel1();
            Run("tap Practice1Stage1");
            var word = Line(Text("Word"));
            var answers = new[] { "Word1", "Word2", "Word3", "Word4" }.Select(Text).ToList();
            // In Stage 1 the first answer is field 2 of the word's row, and the four answers must
            // be distinct.
            Assert.Equal(word[2], answers[0]);
            Assert.Equal(4, answers.Distinct().Count());
            Run("tap Word3F");
            Assert.Equal(answers[2] + "  X", Text("Word3"));
            // After a wrong tap, the right answer's frame is coloured #E7641A.
            Assert.Equal(Color.FromHex("#E7641A"), Find<Frame>("Word1F").BackgroundColor);
            NextQuestion();
            Assert.Equal("0/15", Text("Score"));
            Assert.Equal("Question 2", Text("StageQuestion"));
        }

        [Fact]
        public void ResultSavesOnlyABetterScore()
        {
            Save("SelectedLevel", "Level 1");
            Save("Level_1-practices-Score", Scores("10/2/3"));
            Start();
            Phone.App.MainPage.Navigation.PushModalAsync(new Result("Practice 1", "Stage 1", 12));
            Run("show");
            Assert.Equal("Your New Best Result is: 12/15", Text("Results"));
            // A score of 12 beats the stored 10, so only the first slot of the first entry
            // changes. A later score of 5 does not beat 12, so the file stays as it was.
            Assert.Equal(Scores("12/2/3"), Saved("Level_1-practices-Score"));
            Phone.App.MainPage.Navigation.PushModalAsync(new Result("Practice 1", "Stage 1", 5));
            Run("show");
            Assert.Equal("Your Result is: 5/15", Text("Results"));
            Assert.Equal("12/15", Text("BestScoreX"));
            Assert.Equal(Scores("12/2/3"), Saved("Level_1-practices-Score"));
        }

        [Fact]
        public void PagesTellWhenTheLevelOrTheScoresCannotBeRead()
        {
            Start();
            // No SelectedLevel file exists, so each page is expected to raise the null reference
            // alert. The last lambda saves a level before building Result, so Result is reached
            // with a level set and is still expected to raise the alert.
            var pages = new System.Func<Page>[] { () => new PracticePage(), () => new Practices("Practice 1"),
                () => new Stage1("Practice 1", "Stage 1"), () => new Stage2("Practice 1", "Stage 2"), () => new Stage3("Practice 1", "Stage 3"),
                () => { Save("SelectedLevel", "Level 1"); return new Result("Practice 1", "Stage 1", 5); } };
            foreach (var page in pages)
            {
                Phone.App.MainPage.Navigation.PushModalAsync(page());
                Assert.Contains("[alert] Alert: Error :Object reference not set to an instance of an object.", Run("show"));
                Run("answer ok");
            }
        }

        [Fact]
        public void DictionaryListsSearchesAndLoadsMore()
        {
            Start();
            Run("tap StartImg", "tap Dictionary");
            // Each dictionary row has three labels.
            int Rows() => Find<Grid>("innerG").Children.OfType<Label>().Count() / 3;
            Assert.Equal(25, Rows());
            Run("type DictionarySearchBar give", "search DictionarySearchBar");
            // The word in each row, or one of its two row fields, must contain the search text.
            Assert.All(Find<Grid>("innerG").Children.OfType<Label>().Where(l => Grid.GetColumn(l) == 0), l => Assert.Contains("give", l.Text + Line(l.Text)[1] + Line(l.Text)[2]));
            Run("type DictionarySearchBar qqqzz", "search DictionarySearchBar");
            Assert.Equal("Not found!", Find<Grid>("innerG").Children.OfType<Label>().Single().Text);
            Run("type DictionarySearchBar ");
            Assert.Equal(25, Rows());
            Run("scroll DictionaryList 0");
            // Scrolling the list loads another 25 rows, giving 25 + 25 = 50.
            Assert.Equal(50, Rows());
            Assert.StartsWith("== SelectLevel", Run("tap animationView"));
        }
    }
}
