// Stand-in for Xamarin.Essentials: Launcher prints "open <uri>", TextToSpeech prints "speak <text>".
using System.Threading;
using System.Threading.Tasks;
using Stubs;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(string uri)
        {
            Phone.Say("open " + uri);
            return Task.FromResult(true);
        }
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text, CancellationToken cancelToken = default)
        {
            Phone.Say("speak " + text);
            return Task.CompletedTask;
        }
    }
}
