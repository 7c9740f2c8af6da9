/*
 * Lets the user pick one of three levels: a tap stores the chosen level's text in local storage,
 * replacing any earlier choice, and only after that write finishes opens the LoaddingIndicator
 * popup. Another handler opens the Dictionary page modally, and the back button pops the modal
 * stack and returns true, so the default back action never runs.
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
    public partial class SelectLevel : ContentPage
    {
        private string selectedLevel;

        public SelectLevel()
        {
            InitializeComponent();
        }

        private async void Level_Clicked(object sender, EventArgs e)
        {
            // Any sender that is neither Level1 nor Level2 counts as "Level 3".
            selectedLevel = sender == Level1 ? "Level 1" : sender == Level2 ? "Level 2" : "Level 3";
            await WriteSelectedLevel();
            await PopupNavigation.Instance.PushAsync(new LoaddingIndicator(), true);
        }

        private void Dictionary_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new QuanoVel.Dictionary());
        }

        public async Task WriteSelectedLevel()
        {
            IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("SelectedLevel", CreationCollisionOption.OpenIfExists);
            IFile file = await folder.CreateFileAsync("SelectedLevel.txt", CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(selectedLevel);
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopModalAsync();
            return true;
        }
    }
}
