// Stand-in for Rg.Plugins.Popup: popup pages shown in a stack over the current page, with OnAppearing/OnDisappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation
    {
        public Enums.MoveAnimationOptions PositionIn { get; set; }
        public Enums.MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public object Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }

    public class PopupNavigation : IPopupNavigation
    {
        internal static readonly List<PopupPage> Stack = new List<PopupPage>();
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            // The animate flag and the page's Animation are ignored: the page is stacked and
            // SendAppearing runs before an already completed task returns, with no animation to
            // wait for.
            Stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (Stack.Count == 0) return Task.FromException(new InvalidOperationException("PopAsync: no popup is shown"));
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>The plug-in's navigation extensions; the app names the namespace but calls none of them.</summary>
    public static class NavigationExtensions { }
}
