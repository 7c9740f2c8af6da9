// Stand-in for Xamarin.Essentials: Launcher prints "open <uri>" for the web links that the phone's browser takes
// (it has no other app, so other schemes are not opened), TextToSpeech prints "speak <text>".
using System.Threading;
using System.Threading.Tasks;
using Stubs;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(string uri)
        {
            bool opens = uri.StartsWith("http://") || uri.StartsWith("https://");
            if (opens) Phone.Say("open " + uri);
            return Task.FromResult(opens);
        }
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text, CancellationToken cancelToken = default)
        {
            Phone.Say("speak " + text);
            // Completes at once, while the Xamarin.Essentials task ends only when the speech has
            // finished.
            return Task.CompletedTask;
        }
    }
}
