// Stand-in for the phone: starts the app, shows its screen as text and takes a person's commands
// (tap, type, search, scroll, back, answer, wait, show, quit). The host and the tests both drive the app through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Stubs
{
    public class Alert
    {
        public Alert(string title, string message, string accept, string cancel)
        {
            Title = title; Message = message; Accept = accept; Cancel = cancel;
        }
        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public bool IsPrompt { get; set; }
        internal readonly TaskCompletionSource<string> Answer = new TaskCompletionSource<string>();
    }

    public class Phone
    {
        static Phone current;
        readonly TextWriter output;

        public Phone(TextWriter output = null) { this.output = output ?? TextWriter.Null; }

        public Application App { get; private set; }
        public List<string> Messages { get; } = new List<string>();
        public List<Alert> Alerts { get; } = new List<Alert>();
        public bool Ended { get; private set; }

        /// <summary>What a stand-in tells the person (open, speak, sound, SMS): printed when it happens.</summary>
        public static void Say(string message)
        {
            current?.Messages.Add(message);
            current?.output.WriteLine(message);
        }

        internal static Task<string> OpenAlert(Alert alert)
        {
            current.Alerts.Add(alert);
            return alert.Answer.Task;
        }

        /// <summary>Starts the app as a phone does: creates it, shows its MainPage and calls OnStart.</summary>
        public void Start(Func<Application> createApp)
        {
            current = this;
            UiLoop.Reset();
            ModalNavigation.Stack.Clear();
            PopupNavigation.Stack.Clear();
            App = createApp();
            App.MainPage.SendAppearing();
            App.SendStart();
            UiLoop.Settle();
        }

        public Page Shown =>
            PopupNavigation.Stack.LastOrDefault() ?? ModalNavigation.Stack.LastOrDefault() ?? App.MainPage;

        /// <summary>Runs one command, lets due work run, and returns the screen.</summary>
        public string Run(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var rest = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "show": case "": break;
                case "tap": Tap(rest); break;
                case "type":
                    var split = SplitLast(rest, ' ', out var text);
                    if (Find(split) is InputView input)
                    {
                        input.Focus();
                        // The text is set in one step, so the field gets a single text change
                        // where typing on a real phone gives one per character.
                        input.Text = input is Entry && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                    }
                    else Say("no field " + split);
                    break;
                case "search":
                    if (Find(rest) is SearchBar bar) bar.OnSearchButtonPressed(); else Say("no search bar " + rest);
                    break;
                case "scroll":
                    var name = SplitLast(rest, ' ', out var y);
                    if (Find(name) is ScrollView scroll) scroll.SendScrolled(0, double.Parse(y, CultureInfo.InvariantCulture));
                    else Say("no scroll view " + name);
                    break;
                case "back": Back(); break;
                case "answer": AnswerAlert(rest); break;
                case "wait": UiLoop.RunFor(double.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "quit": Ended = true; break;
                default: Say("unknown command " + parts[0]); break;
            }
            UiLoop.Settle();
            return Screen();
        }

        static string SplitLast(string text, char separator, out string after)
        {
            var parts = text.Split(new[] { separator }, 2);
            after = parts.Length > 1 ? parts[1] : "";
            return parts[0];
        }

        void Tap(string name)
        {
            var element = Find(name);
            if (element == null) { Say("nothing called " + name + " on the screen"); return; }
            for (var e = element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled) { Say(name + " is disabled"); return; }
            switch (element)
            {
                case Button button: button.SendPressed(); button.SendClicked(); button.SendReleased(); break;
                case ImageButton image: image.SendPressed(); image.SendClicked(); image.SendReleased(); break;
                case Lottie.Forms.AnimationView animation: animation.Click(); break;
            }
            if (element is View view)
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped();
        }

        void Back()
        {
            var page = Shown;
            if (page.SendBackButtonPressed()) return;
            if (page is PopupPage) PopupNavigation.Instance.PopAsync();
            else if (ModalNavigation.Stack.Count > 0) page.Navigation.PopModalAsync();
            else Ended = true;
        }

        void AnswerAlert(string text)
        {
            var alert = Alerts.FirstOrDefault();
            if (alert == null) { Say("no alert is open"); return; }
            if (!alert.IsPrompt && text != alert.Accept && text != alert.Cancel) { Say("the alert has no button " + text); return; }
            Alerts.Remove(alert);
            alert.Answer.SetResult(alert.IsPrompt && text == alert.Cancel ? null : text);
        }

        /// <summary>The visible elements of the shown page, in tree order; a Grid's children by row, then column.</summary>
        IEnumerable<(Element element, int depth)> Visible(Element element, int depth)
        {
            if (element is VisualElement v && !v.IsVisible) yield break;
            yield return (element, depth);
            var children = element.LogicalChildren.Where(c => c != null);
            if (element is Grid) children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
            foreach (var child in children.ToList())
                foreach (var item in Visible(child, depth + 1)) yield return item;
        }

        static string TextOf(Element e)
        {
            switch (e)
            {
                case Label label: return label.Text ?? label.FormattedText?.ToString();
                case Button button: return button.Text;
                case InputView input: return input.Text;
                default: return null;
            }
        }

        /// <summary>An x:Name on the shown page, else the text of a Label or Button (a Label inside a Frame stands for the Frame).</summary>
        public Element Find(string name)
        {
            var elements = Visible(Shown, 0).Select(p => p.element).ToList();
            var found = elements.FirstOrDefault(e => e.StyleId == name);
            if (found != null) return found;
            found = elements.FirstOrDefault(e => (e is Label || e is Button) && TextOf(e) == name);
            if (found is Label label && label.GestureRecognizers.Count == 0)
                for (var e = found.Parent; e != null; e = e.Parent)
                    if (e is Frame) return e;
            return found;
        }

        public string Screen()
        {
            var text = new StringBuilder();
            var page = Shown;
            text.AppendLine("== " + page.GetType().Name + (page is CarouselPage carousel ? " " + carousel.CurrentPage?.Title : ""));
            foreach (var (element, depth) in Visible(page, 0).Skip(1))
            {
                text.Append(new string(' ', depth * 2)).Append(element.GetType().Name);
                if (element.StyleId != null) text.Append(' ').Append(element.StyleId);
                var shown = TextOf(element);
                if (shown != null) text.Append(" \"").Append(shown).Append('"');
                var source = (element as Image)?.Source ?? (element as ImageButton)?.Source;
                if (source != null) text.Append(" [").Append(source).Append(']');
                if (element is Lottie.Forms.AnimationView animation) text.Append(" [").Append(animation.Animation).Append(']');
                if ((element is Frame || element is Button) && !((VisualElement)element).BackgroundColor.IsDefault && ((VisualElement)element).BackgroundColor.A > 0)
                    text.Append(" bg ").Append(((VisualElement)element).BackgroundColor);
                if (element is VisualElement v && !v.IsEnabled) text.Append(" (disabled)");
                text.AppendLine();
            }
            foreach (var alert in Alerts.Take(1))
                text.AppendLine((alert.IsPrompt ? "[prompt] " : "[alert] ") + alert.Title + ": " + alert.Message
                    + (alert.Accept != null ? " [" + alert.Accept + "]" : "") + " [" + alert.Cancel + "]");
            var screen = text.ToString();
            output.Write(screen);
            return screen;
        }
    }
}
