using Xamarin.Forms;
using Xamarinos.AdMob.Forms;

namespace RhythmRemote
{
    /// <summary>
    /// The Forms app that Activity1 loads: the ad banner, and a button for each game screen.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            var remote = new Button { Text = "Remote" };
            remote.Clicked += (sender, e) => Forms.Context.StartActivity(typeof(Activity2));
            var display = new Button { Text = "Display" };
            display.Clicked += (sender, e) => Forms.Context.StartActivity(typeof(Activity3));
            MainPage = new ContentPage
            {
                Content = new StackLayout
                {
                    Children = { new AdBanner(), remote, display }
                }
            };
        }
    }
}
