/*
 * Gives each test its own temporary storage folder, points the LOCAL_STORAGE environment variable
 * at it before the app starts, and deletes the folder on disposal. Helpers write and read values
 * as name/name.txt files there, run phone commands, and look up elements by name.
 */
using System;
using System.IO;
using System.Linq;
using Stubs;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuanoVel.Tests
{
    /// <summary>Starts the app on a phone stand-in with an empty LocalStorage, as the host does.</summary>
    public abstract class PhoneTest : IDisposable
    {
        protected readonly string Storage = Directory.CreateTempSubdirectory("quanovel").FullName;
        protected readonly Phone Phone = new Phone();

        protected PhoneTest()
        {
            // The environment variable is process-wide, which is why the assembly attribute turns
            // off parallel test runs.
            Environment.SetEnvironmentVariable("LOCAL_STORAGE", Storage);
        }

        /// <summary>Starts the app; a validated phone unless the test starts a new install.</summary>
        protected void Start(bool validated = true)
        {
            if (validated) Save("PhoneNumberValidation", "True");
            Phone.Start(() => new App());
        }

        protected void Save(string name, string text)
        {
            Directory.CreateDirectory(Path.Combine(Storage, name));
            File.WriteAllText(Path.Combine(Storage, name, name + ".txt"), text);
        }

        protected string Saved(string name) => File.ReadAllText(Path.Combine(Storage, name, name + ".txt"));

        protected string Run(params string[] commands)
        {
            var screen = "";
            // Returns only the screen after the last command, or an empty string when no commands
            // are given.
            foreach (var command in commands) screen = Phone.Run(command);
            return screen;
        }

        /// <summary>
        /// exactMatch false accepts subclasses of T, and a missing element fails the assertion.
        /// </summary>
        protected T Find<T>(string name) where T : Element => Assert.IsType<T>(Phone.Find(name), exactMatch: false);

        protected string Text(string name) => Find<Label>(name).Text;

        public void Dispose() => Directory.Delete(Storage, true);
    }
}
