// Stand-in for MonoGame's Android part, which DesktopGL lacks: the activity that hosts a game,
// and Game.Activity. Once the game's view is set, the phone's input reaches the game as on
// Android: the mouse's left button held over the window is one finger on the touchscreen, and
// Escape is the Back key.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.App;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Game.Activity = this;
        }

        public void SetContentView(View view)
        {
            var game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // On Android the game's view always fills the phone's screen, and full screen only hides
            // the status bar: here the view is a borderless window over the whole screen.
            var graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
            graphics.IsFullScreen = false;
            var screen = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            graphics.PreferredBackBufferWidth = screen.Width;
            graphics.PreferredBackBufferHeight = screen.Height;
            game.Window.IsBorderless = true;
            game.Components.Add(new PhoneInput(game));
        }
    }

    public static class AndroidGameExtensions
    {
        static AndroidGameActivity activity;

        extension(Game)
        {
            public static AndroidGameActivity Activity
            {
                get => activity;
                set => activity = value;
            }
        }
    }

    /// <summary>
    /// Passes the mouse to TouchPanel as one finger, and Escape to the Back button of a virtual
    /// game controller, once a frame on the game's thread.
    /// </summary>
    class PhoneInput : GameComponent
    {
        const string Sdl = "libSDL2-2.0.so.0";
        const int BackButton = 4;

        [DllImport(Sdl)]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(Sdl)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });

        readonly IntPtr controller;
        bool touching;

        public PhoneInput(Game game) : base(game)
        {
            // Type 1 is a game controller, so SDL maps its buttons: 6 axes, 15 buttons, no hats.
            controller = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
        }

        public override void Initialize()
        {
            // The game has applied the screen's size by now; the window moves to the screen's corner.
            Game.Window.Position = Point.Zero;
        }

        public override void Update(GameTime gameTime)
        {
            var mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed && Game.GraphicsDevice.Viewport.Bounds.Contains(mouse.Position);
            if (down || touching)
            {
                var state = !down ? TouchLocationState.Released : touching ? TouchLocationState.Moved : TouchLocationState.Pressed;
                addEvent.Invoke(null, new object[] { 1, state, mouse.Position.ToVector2() });
                touching = down;
            }
            SDL_JoystickSetVirtualButton(controller, BackButton, (byte)(Keyboard.GetState().IsKeyDown(Keys.Escape) ? 1 : 0));
        }
    }
}
