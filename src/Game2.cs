/*
 * Runs a LiteNetLib server on port 9050 and draws a status screen driven by comma-separated string
 * messages from a connected peer. A background thread polls network events every ts interval. Its
 * receive handler updates the poll interval, three thresholds, the pp value and the status text,
 * which Update and BeginDraw then read. Each frame, Update rebuilds the drawcall list from the
 * status text. BeginDraw clears a 1280x720 render target to a colour chosen by comparing pp with
 * the thresholds and draws the list into it. Draw then stretches that target over the screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Timers;
using Android.Content;
using Android.OS;
using Android.Views;
using LiteNetLib;
using LiteNetLib.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RhythmRemote
{
    /// <summary>
    /// One item to draw; type chooses how BeginDraw renders it: 0 is a texture loaded from uri at
    /// size Size_x by Size_y, 2 to 6 are text in various fonts and colours at (x, y), and alpha
    /// scales the colour.
    /// </summary>
    public class Drawcall
    {
        public Drawcall(int type, string uri,int Size_x, int Size_y, int x,int y, float alpha,string text = "") { this.type = type; this.uri = uri; this.Size_x = Size_x; this.Size_y = Size_y; this.x = x; this.y = y; this.alpha = alpha; this.text = text;  }
        public int type { get; set; }
        public string uri { get; set; }
        public int Size_x { get; set; }
        public int Size_y { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public float alpha { get; set; }
        public string text { get; set; }
    }
    public class Game2 : Game
    {
        EventBasedNetListener listener = new EventBasedNetListener();
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Vibrator vibrator = (Vibrator)Game.Activity.GetSystemService(Context.VibratorService);
        NetManager server;
        RenderTarget2D _backBuffer;
        /// <summary>
        /// Holds textures by their index in drawcalls, filled and read in matching passes in
        /// BeginDraw.
        /// </summary>
        Texture2D[] mass_sprite = new Texture2D[999];
        SpriteFont font;
        SpriteFont font16;
        SpriteFont font20;
        SpriteFont font24;
        SpriteFont font48;
        SpriteFont font56;
        SpriteFont font2;
        float pp;
        /// <summary>
        /// Thresholds for the background colour, checked from highest down: with the defaults, pp
        /// 120 gives Green, 80 gives DarkGreen, 60 gives Gray.
        /// </summary>
        float ppthresh = 50;
        float ppthresh2 = 75;
        float ppthresh3 = 100;
        /// <summary>
        /// Sleep between network polls; starts at one millisecond and can be changed by a "rate"
        /// message.
        /// </summary>
        TimeSpan ts = new TimeSpan(TimeSpan.TicksPerMillisecond);
        bool eventbased;
        List<Drawcall> drawcalls = new List<Drawcall>();
        /// <summary>
        /// Status text shown on screen; the connect handler and "d" messages overwrite it.
        /// </summary>
        static string to_screen = "Not Connected!";
        string last_check = "";
        bool running = true;
        public Game2()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
        }
        protected override void Initialize()
        {
            server = new NetManager(listener);
            // A connection request is accepted only if it carries the key "test"; any other
            // request is rejected.
            listener.ConnectionRequestEvent += request => request.AcceptIfKey("test");
            server.Start(9050 /* port */);
            server.UpdateTime = 1;
            // On connect, the status text changes and an empty sequenced packet is sent to the
            // peer.
            listener.PeerConnectedEvent += peer =>
            {
                NetDataWriter w = new NetDataWriter();
                to_screen = "Connected!";
                peer.Send(w ,DeliveryMethod.Sequenced);
            };
            


            listener.NetworkReceiveEvent += Listener_NetworkReceiveEvent;
            // PollEvents fires the listener events on this thread, so the receive handler runs off
            // the game thread. Exceptions are caught so the loop keeps going until running becomes
            // false.
            new Thread(() => {
                while (running)
                {
                    try
                    {
                        server.PollEvents();
                        Thread.Sleep(ts);
                    }
                    catch
                    {

                    }
                }
            }).Start();

            base.Initialize();
        }

        private void Listener_NetworkReceiveEvent(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
        {
            // Messages are "key,value"; anything with fewer than two fields is dropped, and fields
            // after the second are ignored.
            var str = reader.GetString().Split(',');
            if (str.Length < 2)
            {
                return;
            }
            if (str[0] == "rate")
            {
                int ticks;
                // The value is in ticks: "rate,10000" sets a 1 ms sleep. A negative or unparsable
                // value keeps the old interval.
                if (int.TryParse(str[1], out ticks) && ticks >= 0)
                {
                    ts = new TimeSpan(ticks);
                }
            }
            
            if (str[0] == "pp")
            {
                try
                {
                    // Invariant culture means "62.5" parses with a dot whatever the device locale;
                    // a bad value leaves the threshold unchanged.
                    ppthresh = float.Parse(str[1], CultureInfo.InvariantCulture);
                }
                catch { }
                
                
            }
            if (str[0] == "pp2")
            {
                try
                {
                    ppthresh2 = float.Parse(str[1], CultureInfo.InvariantCulture);
                }
                catch { }


            }
            if (str[0] == "pp3")
            {
                try
                {
                    ppthresh3 = float.Parse(str[1], CultureInfo.InvariantCulture);
                }
                catch { }


            }

            if (str[0] == "d")
            {
                // The whole value becomes the status text, and the number before the first 'p'
                // becomes pp: "d,80pp" sets pp to 80, giving a DarkGreen background with the
                // default thresholds.
                to_screen = str[1];
                var split_data = str[1].Split('p');
                try
                {
                    pp = float.Parse(split_data[0], CultureInfo.InvariantCulture);
                }
                catch { }
            }
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // All drawcall coordinates are in this fixed 1280x720 space, which Draw scales to the
            // real screen.
            _backBuffer = new RenderTarget2D(
GraphicsDevice,
           1280,720);
        }

        protected override void UnloadContent()
        {

        }

        protected override void Update(GameTime gameTime)
        {

            // Back stops the polling loop and the server, then ends the process.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                running = false;
                server.Stop();
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                Exit();
            }

            // The list is rebuilt every frame with one type 6 entry: the status text at (50, 50)
            // in the 56-point font.
            drawcalls.Clear();  
            drawcalls.Add(new Drawcall(6, "", 0, 0, 50, 50, 1, to_screen));

            // Fonts are fetched here so BeginDraw can use them; ContentManager returns the cached
            // asset after the first load.
            font = Content.Load<SpriteFont>("Arial");
            font2 = Content.Load<SpriteFont>("Arial2");
            font16 = Content.Load<SpriteFont>("Arial16");
            font20 = Content.Load<SpriteFont>("Arial20");
            font24 = Content.Load<SpriteFont>("Arial24");
            font48 = Content.Load<SpriteFont>("Arial48");
            font56 = Content.Load<SpriteFont>("Arial56");

            base.Update(gameTime);
        }

        /// <summary>
        /// Runs before Draw each frame and renders the scene into _backBuffer. When pp is below
        /// ppthresh, no Clear is issued.
        /// </summary>
        protected override bool BeginDraw()
        {
            // Instruct our GraphicsDevice to draw to the back buffer
            GraphicsDevice.SetRenderTarget(_backBuffer);


            
                // Clear the backbuffer
                if (pp >= ppthresh3)
                {
                    GraphicsDevice.Clear(Color.Green);
                }
                else if (pp >= ppthresh2)
                {
                    GraphicsDevice.Clear(Color.DarkGreen);
                }
                else if (pp >= ppthresh)
                {
                    GraphicsDevice.Clear(Color.Gray);
                }
            

            int a = 0;
            // Textures are loaded in a first pass, before spriteBatch.Begin; the index a must
            // advance for every item so both passes line up.
            foreach (var dc in drawcalls)
            {
                if (dc.type == 0 && dc.y > -200)
                {
                    mass_sprite[a] = Content.Load<Texture2D>(dc.uri);
                }
                a++;
            }

           

            spriteBatch.Begin();


            a = 0;
            foreach (var dc in drawcalls)
            {
                // The same y > -200 test as the loading pass, so only loaded slots are drawn.
                if (dc.type == 0 && dc.y > -200)
                {
                    spriteBatch.Draw(mass_sprite[a], new Rectangle(dc.x, dc.y,
                dc.Size_x,
                dc.Size_y), Color.White * dc.alpha);
                }
                if (dc.type == 2)
                {
                    spriteBatch.DrawString(font, dc.text, new Vector2(dc.x, dc.y), Color.White*dc.alpha);
                }

                if (dc.type == 3)
                {
                    spriteBatch.DrawString(font24, dc.text, new Vector2(dc.x, dc.y), Color.White * dc.alpha);
                }
                if (dc.type == 4)
                {
                    spriteBatch.DrawString(font, dc.text, new Vector2(dc.x, dc.y), Color.Black * dc.alpha);
                }

                if (dc.type == 5)
                {
                    spriteBatch.DrawString(font48, dc.text, new Vector2(dc.x, dc.y), Color.Black * dc.alpha);
                }
                if (dc.type == 6)
                {
                    spriteBatch.DrawString(font56, dc.text, new Vector2(dc.x, dc.y), Color.White * dc.alpha);
                }
                a++;
            }


            spriteBatch.End();

            

            // Whether the frame goes on to Draw comes from the base implementation.
            return base.BeginDraw();
        }


        /// <summary>
        /// Switches back to the screen and stretches the 1280x720 target to the full viewport,
        /// without keeping its aspect ratio.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Set the default framebuffer as our rendertarget (by specifying null)
            GraphicsDevice.SetRenderTarget(null);


            GraphicsDevice.Clear(Color.Black);


            spriteBatch.Begin();
            spriteBatch.Draw(
              _backBuffer,
              new Rectangle(
                0,
                0,
                GraphicsDevice.Viewport.Width,
                GraphicsDevice.Viewport.Height),
                Color.White);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }

}
