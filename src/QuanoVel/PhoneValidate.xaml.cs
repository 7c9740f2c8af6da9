/*
 * A popup verifies a phone number with a one-time code sent by SMS. When it appears it draws a
 * random code into Otp and texts it through Twilio. Check compares the typed code with Otp, while
 * ChangePhone skips verification; each records "True" or "False" in a local file and closes the
 * popup. SendAgain resends and locks both buttons behind a countdown that grows with each press.
 * Every button and entry also drives the Skia highlight animation, and neither the back button nor
 * a background tap closes the page.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FocusEventArgs = Xamarin.Forms.FocusEventArgs;
using PCLStorage;
using System.Threading.Tasks;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneValidate : PopupPage
    {
        private readonly HighlightForm _highlightForm;
        private string Otp;
        private string IsValidate;
        private readonly string PhoneNumber;
        /// <summary>
        /// Only ever increased, so it holds the total of all countdowns started so far.
        /// </summary>
        private int CountdownSeconds;
        private bool _isTimerStart = true;

        public PhoneValidate(string phoneNumber)
        {
            InitializeComponent();
            // Drops the first four characters before display. For example, "+966501234567" shows
            // as "501234567", and input shorter than four characters shows nothing.
            XPhoneNumber.Text = "رقم الهاتف : " + phoneNumber.Substring(Math.Min(4, phoneNumber.Length));
            CloseWhenBackgroundIsClicked = false;
            CodeV.Text = "";
            PhoneNumber = phoneNumber;

            var settings = new HighlightSettings
            {
                StrokeWidth = 6,
                StrokeStartColor = Color.FromHex("#FF4600"),
                StrokeEndColor = Color.FromHex("#CC00AF"),
                AnimationDuration = TimeSpan.FromMilliseconds(900),
                AnimationEasing = Easing.CubicInOut
            };

            _highlightForm = new HighlightForm(settings);
        }

        protected override async void OnAppearing()
        {
            // The upper bound is excluded, so the code falls in 0–998999 range up to 999998. There
            // is no zero padding, so 4217 becomes the four-character code "4217".
            Otp = RandomNumber(0, 999999).ToString();
            await SendMessageAsync();
        }

        private void EntryFocused(object sender, FocusEventArgs e)
        {
            _highlightForm.HighlightElement(
                (View)sender,
                _skCanvasView,
                _formLayout
            );
        }

        private void SkCanvasViewPaintSurfaceRequested(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            _highlightForm.Draw(_skCanvasView, e.Surface.Canvas);
        }
        private void SkCanvasViewSizeChanged(object sender, EventArgs e)
        {
            _highlightForm.Invalidate(_skCanvasView, _formLayout);
        }
        private void Check(object sender, EventArgs e)
        {

            _highlightForm.HighlightElement(
                (View)sender,
                _skCanvasView,
                _formLayout);

            // An exact string match is needed. The file write and the pop are both started without
            // being awaited.
            if (CodeV.Text == Otp) { IsValidate = "True"; WritePhoneValidation(); Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true); }
            else { DisplayAlert("Alert", "Wrong verification code", "ok"); }

        }
        private void SendAgain(object sender, EventArgs e)
        {

            _highlightForm.HighlightElement(
                (View)sender,
                _skCanvasView,
                _formLayout);

            DisplayAlert("Alert", "New verification code has been sent", "ok");
            SendS.IsEnabled = false;
            ChangeP.IsEnabled = false;
            SendMessageAsync();
            // Each press adds 15, so the first lock lasts 15 seconds, the second 30, and so on.
            CountdownSeconds += 15;
            // This local copy is the value the timer counts down, which leaves the field
            // untouched.
            var Count = CountdownSeconds;


            // The callback runs once a second. From a start of 15 it shows 15 down to 0, then
            // restores both buttons and stops.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {

                SendS.Text = Count.ToString();
                ChangeP.Text = Count.ToString();
                if (Count <= 0)
                {
                    SendS.IsEnabled = true;
                    SendS.Text = "ارسل رمز جديد";
                    ChangeP.IsEnabled = true;
                    ChangeP.Text = "تغير رقم الهاتف";

                    _isTimerStart = false;
                    // Returning false tells Device.StartTimer to stop repeating.
                    return _isTimerStart;
                }
                else
                {
                    Count--;
                    _isTimerStart = true;
                    return _isTimerStart;
                }

            });


        }
        private void ChangePhone(object sender, EventArgs e)
        {

            _highlightForm.HighlightElement(
                (View)sender,
                _skCanvasView,
                _formLayout);

            IsValidate = "False"; WritePhoneValidation();
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);

        }
        /// <summary>
        /// The client is initialised on every call. A send failure is shown as an alert instead of
        /// being thrown to the caller.
        /// </summary>
        public async Task SendMessageAsync()
        {

            Twilio.TwilioClient.Init("YOUR_TWILIO_ACCOUNT_SID", "YOUR_TWILIO_AUTH_TOKEN");

            string message =  Otp + " is your verification code for Contoso Learning";

            try
            {
                await Twilio.Rest.Api.V2010.Account.MessageResource.CreateAsync(
                new Twilio.Types.PhoneNumber(PhoneNumber),
                from: new Twilio.Types.PhoneNumber("+15550100000"),
                body: message);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", "Error :" + ex.Message, "ok");
            }
        }
        /// <summary>
        /// Opens or creates the folder, then overwrites the file so it holds only the latest
        /// IsValidate value.
        /// </summary>
        async Task WritePhoneValidation()
        {
            IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("PhoneNumberValidation", CreationCollisionOption.OpenIfExists);
            IFile file = await folder.CreateFileAsync("PhoneNumberValidation.txt", CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(IsValidate);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press.
            return true;
            // Prevent hide popup
        }



        /// <summary>
        /// Returns a value in [min, max), or min when the range is empty.
        /// </summary>
        public int RandomNumber(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }

            using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                random.GetBytes(bytes);
                // The long arithmetic keeps max - min from overflowing int when the range is wide.
                long range = (long)max - min;
                // Four random bytes form a uint that is reduced modulo the range. With 0 and
                // 999999, a uint of 1000000 gives 1000000 % 999999 = 1.
                return (int)(min + (long)(BitConverter.ToUInt32(bytes, 0) % (ulong)range));
            }
        }






    }
}
