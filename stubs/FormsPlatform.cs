// Stand-in for Xamarin.Forms' Android platform: Forms.Init and the activity that loads a Forms
// app. The app's MainPage is shown on the console, a numbered line for each Button and a line for
// any other view; the number read from standard input taps that button.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new ConsolePlatformServices();
            DependencyService.Register<ISystemResourcesProvider, ConsoleSystemResources>();
        }
    }

    class ConsoleSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// The console has one thread and no styles; what Forms never asks of it here is not supported.
    /// </summary>
    class ConsolePlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action)
        {
            action();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        readonly List<Button> buttons = new List<Button>();

        public void LoadApplication(Application application)
        {
            foreach (var view in ((Layout<View>)((ContentPage)application.MainPage).Content).Children)
            {
                if (view is Button button)
                {
                    buttons.Add(button);
                    Console.WriteLine(buttons.Count + ". " + button.Text);
                }
                else
                {
                    Console.WriteLine("[" + view.GetType().Name + "]");
                }
            }
        }

        /// <summary>
        /// Taps the button whose number is read, until standard input ends.
        /// </summary>
        protected override void OnResume()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (int.TryParse(line, out int number) && number >= 1 && number <= buttons.Count)
                {
                    buttons[number - 1].SendClicked();
                }
                else
                {
                    Console.WriteLine("Tap a button: 1 to " + buttons.Count);
                }
            }
        }
    }
}
