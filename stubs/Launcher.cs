// Stand-in for the phone's launcher: it starts the activity whose [Activity] has
// MainLauncher = true, as tapping the app's icon does.
using System;

namespace Android.App
{
    static class Launcher
    {
        static void Main()
        {
            foreach (var type in typeof(Launcher).Assembly.GetTypes())
            {
                var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(type, typeof(ActivityAttribute));
                if (attribute != null && attribute.MainLauncher)
                {
                    new Android.Content.Context().StartActivity(type);
                }
            }
        }
    }
}
