using Lottie.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoVel
{
    public partial class Introduction : CarouselPage
    {
    }
}
