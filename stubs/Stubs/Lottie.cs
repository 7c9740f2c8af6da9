// Stand-in for Lottie.Forms: an AnimationView that plays no frames. Play() sets IsPlaying and, unless it loops,
// raises OnFinish shortly after on the UI thread; Click() raises OnClick. Both do nothing while IsEnabled is false.
using System;
using Stubs;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView), null);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false);
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(AnimationView), false);
        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(AnimationView), false);

        public string Animation { get => Get<string>(); set => Set(value); }
        public bool AutoPlay { get => Get(false); set => Set(value); }
        public bool Loop { get => Get(false); set => Set(value); }
        public bool IsPlaying { get => Get(false); set => Set(value); }
        public bool HardwareAcceleration { get => Get(false); set => Set(value); }

        public event EventHandler OnClick;
        public event EventHandler OnFinish;

        public void Play()
        {
            if (!IsEnabled) return;
            IsPlaying = true;
            if (!Loop)
                UiLoop.After(0.3, () =>
                {
                    IsPlaying = false;
                    OnFinish?.Invoke(this, EventArgs.Empty);
                }, settle: true);
        }

        public void Click()
        {
            if (IsEnabled) OnClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
