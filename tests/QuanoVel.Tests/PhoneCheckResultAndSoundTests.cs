/*
 * Drives the app through Phone. A new install answers the number prompt and enters the code read
 * back from the SMS message; other tests cover the resend countdown and the alert for a bad
 * number. The last two check that Result returns to the practice list by itself, and that the
 * sound mode set in Stage 2 is saved and carries over to the other stages.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xunit;

namespace QuanoVel.Tests
{
    public class PhoneCheckResultAndSoundTests : PhoneTest
    {
        /// <summary>
        /// Takes the digits before " is your" in the latest SMS to the test number, so a resent
        /// code replaces the first one.
        /// </summary>
        string Code() => Regex.Match(Phone.Messages.Last(m => m.StartsWith("SMS to +972501234567: ")), @": (\d+) is your").Groups[1].Value;

        void StartNewInstall()
        {
            Start(validated: false);
            Assert.True(Phone.Alerts.Single().IsPrompt);
            Assert.Contains("== PhoneValidate", Run("answer +972501234567"));
            // PhoneValidate shows the number without its +972 prefix.
            Assert.Equal("رقم الهاتف : 501234567", Text("XPhoneNumber"));
        }

        [Fact]
        public void PhoneCheckAcceptsTheCodeFromTheSms()
        {
            StartNewInstall();
            var code = Code();
            // code + 1 can never match, so the wrong-code alert comes first; the real code then
            // returns to MainPage and saves "True".
            Assert.Contains("[alert] Alert: Wrong verification code", Run("type CodeV " + (int.Parse(code) + 1), "tap التاكد"));
            Assert.StartsWith("== PhoneValidate", Run("answer ok"));
            Assert.StartsWith("== MainPage", Run("type CodeV " + code, "tap التاكد"));
            Assert.Equal("True", Saved("PhoneNumberValidation"));
            // After a restart with the flag saved, no prompt opens.
            Phone.Start(() => new App());
            Assert.Empty(Phone.Alerts);
        }

        [Fact]
        public void PhoneCheckSendsAgainWithACountdownAndChangePhoneSavesFalse()
        {
            StartNewInstall();
            // Resending sends a second SMS and disables ChangeP while a countdown runs, showing 15
            // after 1.1 s; 15.2 s later it has ended and ChangeP saves "False".
            Run("tap SendS", "answer ok", "wait 1.1");
            Assert.Equal(2, Phone.Messages.Count(m => m.StartsWith("SMS to")));
            Assert.Equal("15", Find<Button>("SendS").Text);
            Assert.Equal("15", Find<Button>("ChangeP").Text);
            Assert.Contains("ChangeP is disabled", Run("tap ChangeP") + Phone.Messages.Last());
            Run("wait 15.2");
            Assert.StartsWith("== MainPage", Run("tap ChangeP"));
            Assert.Equal("False", Saved("PhoneNumberValidation"));
        }

        [Fact]
        public void PhoneCheckTellsWhenTheSmsIsNotSent()
        {
            Start(validated: false);
            // "050" fails the number check in MessageResource.CreateAsync, and the exception's
            // message reaches the alert.
            Assert.Contains("[alert] Alert: Error :The 'To' number 050 is not a valid phone number.", Run("answer 050"));
            Assert.StartsWith("== MainPage", Run("answer ok", "tap ChangeP"));
            Assert.Equal("False", Saved("PhoneNumberValidation"));
        }

        [Fact]
        public void ResultClosesByItselfToThePracticeListAndStopsItsAds()
        {
            Save("SelectedLevel", "Level 1");
            Start();
            Run("tap StartImg", "tap Level1");
            var result = new Result("Practice 1", "Stage 1", 4);
            // Pushed with a score of 4, Result is still shown after 6.5 s and gone one second
            // later; the list then shows 4/15.
            Phone.App.MainPage.Navigation.PushModalAsync(result);
            Assert.StartsWith("== Result", Run("wait 6.5"));
            Assert.StartsWith("== PracticePage", Run("wait 1"));
            Assert.Contains("Label \"4/15\"", Phone.Screen());
            var ad = result.FindByName<Image>("ImageAds").Source;
            Run("wait 7");
            Assert.Same(ad, result.FindByName<Image>("ImageAds").Source);
        }

        [Fact]
        public void SoundButtonShowsTheModeThatStage2KeepsForStage1AndStage3()
        {
            Start();
            // Stage 2 starts with UnMute shown. Tapping it shows Mute and, once the page is left
            // with Yes, saves "false", so Stage 1 plays no sound. Tapping Mute saves "true", Stage
            // 1 then plays an 844-byte sound, and Stage 3 opens without Mute.
            Assert.DoesNotContain("AnimationView Mute ", Run("tap StartImg", "tap Level1", "tap Practice1Stage2"));
            Assert.Contains("AnimationView Mute ", Run("tap UnMute"));
            Run("back", "answer Yes");
            Assert.Equal("false", Saved("SoundMode"));
            Run("tap Practice1Stage1", "tap Word2F");
            Assert.DoesNotContain(Phone.Messages, m => m.StartsWith("sound"));
            Assert.Contains("AnimationView UnMute ", Run("tap Mute"));
            Run("back", "answer Yes", "tap Practice1Stage1", "tap Word2F");
            Assert.Equal("true", Saved("SoundMode"));
            Assert.Contains("sound 844 bytes", Phone.Messages);
            Assert.DoesNotContain("AnimationView Mute ", Run("back", "answer Yes", "tap Practice1Stage3"));
        }
    }
}
