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
            if (isValidate != "True")
            {
                string phoneNumber = await MainPage.DisplayPromptAsync("Phone number", "Enter your phone number with the country code (e.g. +972...)");
                if (!string.IsNullOrEmpty(phoneNumber))
                {
                    await PopupNavigation.Instance.PushAsync(new PhoneValidate(phoneNumber));
                }
            }
        }
    }
}
