// Stand-in for the Android OS, which these machines lack: only the members that the app calls.
// An activity is created and its OnCreate run as Android does; the vibrator and the permission
// prompt write what they are asked to do to standard output.
using System;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>
        /// Runs the activity's life cycle as far as this app uses it: created, then resumed.
        /// </summary>
        internal void Launch()
        {
            OnCreate(null);
            OnResume();
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string VibratorService = "vibrator";

        public object GetSystemService(string name)
        {
            // Any other service name gives null in this stub, unlike Android, which returns the
            // system service of that name.
            return name == VibratorService ? new Android.OS.Vibrator() : null;
        }

        /// <summary>
        /// The activity is created and its OnCreate and OnResume run on the caller's stack before
        /// this returns, unlike Android, which queues the start and returns at once.
        /// </summary>
        public void StartActivity(Type type)
        {
            ((Android.App.Activity)Activator.CreateInstance(type)).Launch();
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        SensorLandscape = 6
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        M = 23
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The stub always reports API level 23, whatever the machine, unlike Android, which
            /// reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
        }
    }

    public class Vibrator
    {
        public void Vibrate(long milliseconds)
        {
            Console.WriteLine("vibrate " + milliseconds + " ms");
        }
    }

    public static class Process
    {
        public static int MyPid()
        {
            return Environment.ProcessId;
        }

        public static void KillProcess(int pid)
        {
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}

namespace Android.Runtime
{
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// The stub only prints each permission; unlike Android, no prompt appears and no result is
        /// ever sent back to the activity.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            foreach (var permission in permissions)
            {
                Console.WriteLine("permission requested: " + permission);
            }
        }
    }
}

namespace Android.Views
{
    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public View DecorView { get; } = new View();

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    [Flags]
    public enum SystemUiFlags
    {
        LowProfile = 0x1,
        HideNavigation = 0x2,
        Fullscreen = 0x4,
        Immersive = 0x800,
        ImmersiveSticky = 0x1000
    }
}

namespace Android.Widget
{
}
