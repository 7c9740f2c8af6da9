/*
 * Starts the app on MainPage. At start it asks for a phone number, unless a saved flag file reads
 * "True", and opens the PhoneValidate popup with that number. ShowError lets pages surface
 * failures of work begun in their constructors.
 */
using System;
using System.Threading.Tasks;
using PCLStorage;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            MainPage = new MainPage();
        }

        protected override async void OnStart()
        {
            IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("PhoneNumberValidation", CreationCollisionOption.OpenIfExists);
            string isValidate = await Result.ReadFileContent("PhoneNumberValidation.txt", folder);
            // Any content other than exactly "True" asks again; an empty or cancelled answer opens
            // nothing and writes no flag here.
            if (isValidate != "True")
            {
                string phoneNumber = await MainPage.DisplayPromptAsync("Phone number", "Enter your phone number with the country code (e.g. +972...)");
                if (!string.IsNullOrEmpty(phoneNumber))
                {
                    await PopupNavigation.Instance.PushAsync(new PhoneValidate(phoneNumber));
                }
            }
        }

        /// <summary>Waits for a page's loading, which its constructor can't await, and shows its error rather than losing it.</summary>
        public static async void ShowError(Page page, Task loading)
        {
            try
            {
                // async void, so the caller doesn't wait; an exception from loading becomes an
                // alert instead of being rethrown.
                await loading;
            }
            catch (Exception ex)
            {
                await page.DisplayAlert("Alert", "Error :" + ex.Message, "ok");
            }
        }
    }
}
