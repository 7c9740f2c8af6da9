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
    }
}
