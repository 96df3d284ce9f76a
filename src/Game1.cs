/*
 * Turns an Android device into a touch controller that serves button state over LiteNetLib,
 * mapping touch positions to buttons according to a layout mode set by connected clients.
 * Initialize starts a UDP server and a background thread that reads the touch panel, packs the
 * active buttons into two bytes and sends them to every peer, then polls network events and
 * sleeps. Those polled events run Listener_NetworkReceiveEvent on that same thread, and it
 * rewrites the shared mode, vibrate, rate and event-mode fields that steer later loop passes and
 * Draw. Draw paints divider lines matching the current mode's touch regions, and Update stops the
 * loop and the process on Back.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LiteNetLib;
using LiteNetLib.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Net.Sockets;
using System.Text;

namespace RhythmRemote
{
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Server accepting peers and sending button packets; it is stopped in Update before the
        /// process is killed.
        /// </summary>
        NetManager server;
        EventBasedNetListener listener = new EventBasedNetListener();

        /// <summary>
        /// Layout selector written by the "mode" command: 0 splits the screen in two rows, 1 counts
        /// fingers, 2 is the three-column layout, 3 is four rows, and 99 takes the
        /// vibration-tracking branch.
        /// </summary>
        int mode;
        /// <summary>
        /// Set by the "vibrate" command; only the value 1 turns on the 30 ms buzz in the mode 99
        /// branch.
        /// </summary>
        int vibrate;
        /// <summary>
        /// Sleep per loop pass, starting at TicksPerMillisecond ticks, that is 1 ms; the "rate"
        /// command replaces it with a raw tick count.
        /// </summary>
        TimeSpan ts = new TimeSpan(TimeSpan.TicksPerMillisecond);
        Vibrator vibrator = (Vibrator)Game.Activity.GetSystemService(Context.VibratorService);

        /// <summary>
        /// Loop flag for the background thread; Update clears it before stopping the server.
        /// </summary>
        bool running = true;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            this.graphics.IsFullScreen = true;
            this.graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
        }

        
        /// <summary>
        /// Previous z and x states for the mode 99 branch, used to spot changes between passes.
        /// </summary>
        int last_z;
        int last_x;
        int last_c;
        int last_v;

        int last_l1;
        int last_l2;
        int last_r1;
        int last_r2;
        int last_dleft;
        int last_dright;
        /// <summary>
        /// Last packed button string, compared with the new one to decide whether anything changed.
        /// </summary>
        string last_check = "";
        /// <summary>
        /// When true, packets go out only on change; when false, one goes out every pass.
        /// </summary>
        bool eventbased;

        /// <summary>
        /// Reads one comma-separated command string per packet, where the first field picks the
        /// setting and the second gives its value. Unknown commands are ignored; "rate" keeps the
        /// old sleep when its value fails to parse or is negative, while "mode" and "vibrate" use
        /// Int32.Parse, which throws on bad text, and "eventmode" changes nothing for values other
        /// than 0 or 1.
        /// </summary>
        private void Listener_NetworkReceiveEvent(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
        {
            string[] s = reader.GetString().Split(',');
            if(s[0]=="rate")
            {
                int ticks;
                if (int.TryParse(s[1], out ticks) && ticks >= 0)
                {
                    // Ticks are 100 ns units, so "rate,50000" gives a 5 ms sleep.
                    ts = new TimeSpan(ticks);
                }
            }

            if (s[0] == "mode")
            {
                mode = Int32.Parse(s[1]);
            }

            if (s[0] == "vibrate")
            {
                vibrate = Int32.Parse(s[1]);
            }

            if (s[0] == "eventmode")
            {
                if(s[1]=="0")
                {
                    eventbased = false;
                }

                if (s[1] == "1")
                {
                    eventbased = true;
                }
            }
        }
        protected override void Initialize()
        {
            server = new NetManager(listener);
            // Only connection requests carrying the key "test" are accepted; others are rejected.
            listener.ConnectionRequestEvent += request => request.AcceptIfKey("test");
            server.Start(9050);
            // Sets the library's internal logic interval to 1 ms.
            server.UpdateTime = 1;

            // Each new peer immediately receives an empty sequenced packet.
            listener.PeerConnectedEvent += peer =>
            {
                NetDataWriter writer = new NetDataWriter();
                peer.Send(writer, DeliveryMethod.Sequenced);
            };

            listener.NetworkReceiveEvent += Listener_NetworkReceiveEvent;


            // The capture loop runs on its own thread so that its send rate follows ts and not the
            // game's frame rate.
            new System.Threading.Thread(() =>
            {
                while (running)
                {
                    try {
                        // Each pass starts with every button released, so a button counts as
                        // pressed only while a touch is inside its region in this pass.
                        int z=0, x = 0, c = 0, v = 0;

                        int l1 = 0;
                        int l2 = 0;
                        int r1 = 0;
                        int r2 = 0;
                        int dleft = 0;
                        int dright = 0;
                        var touches = TouchPanel.GetState();
                        int numberoftouches = 0;
                        bool update = false;
                        // Only touches in the Moved state count; Pressed and Released entries are
                        // skipped in every mode.
                        foreach (var touch in touches)
                        {

                            // Mode 1 ignores position: the first moving touch sets z, and any
                            // later ones set x.
                            if(mode==1 && touch.State == TouchLocationState.Moved)
                            {
                                if(numberoftouches==0)
                                {
                                    z = 1;
                                }
                                else
                                {
                                    x = 1;
                                }
                                numberoftouches++;
                            }

                            if (mode == 0 && touch.State == TouchLocationState.Moved)
                            {
                                // Mode 0 example: with a height of 1080, half is 540, so a touch
                                // at Y 300 sets z and one at Y 800 sets x.
                                int half = GraphicsDevice.Viewport.Height / 2;
                                if (touch.Position.Y < half)
                                {
                                    z = 1;
                                }
                                else if (touch.Position.Y < half*2)
                                {
                                    x = 1;
                                }
                            }

                            if (mode == 3 && touch.State == TouchLocationState.Moved)
                            {
                                int quarter = GraphicsDevice.Viewport.Height / 4;
                                if (touch.Position.Y < quarter)
                                {
                                    z = 1;
                                }
                                else if (touch.Position.Y < quarter * 2)
                                {
                                    x = 1;
                                }
                                else if (touch.Position.Y < quarter * 3)
                                {
                                    c = 1;
                                }
                                else if (touch.Position.Y < quarter * 4)
                                {
                                    v = 1;
                                }
                            }

                            // Mode 2 splits the width into eighths: the left quarter holds dleft
                            // and dright, the middle half holds four rows z, x, c and v, and the
                            // right quarter holds r1, r2, l1 and l2.
                            if (mode == 2 && touch.State == TouchLocationState.Moved)
                            {
                                if (touch.Position.X < GraphicsDevice.Viewport.Width / 8 * 2 )
                                {
                                    if (touch.Position.Y < GraphicsDevice.Viewport.Height/2)
                                    {
                                        dleft = 1;
                                    }
                                    else if (touch.Position.Y < GraphicsDevice.Viewport.Height/2*2)
                                    {
                                        dright = 1;
                                    }
                                }
                                else if (touch.Position.X < GraphicsDevice.Viewport.Width / 8 * 6)
                                {
                                    if (touch.Position.Y < GraphicsDevice.Viewport.Height / 4)
                                    {
                                        z = 1;
                                    }
                                    else if (touch.Position.Y < GraphicsDevice.Viewport.Height / 4 * 2)
                                    {
                                        x = 1;
                                    }
                                    else if (touch.Position.Y < GraphicsDevice.Viewport.Height / 4 * 3)
                                    {
                                        c = 1;
                                    }
                                    else if (touch.Position.Y < GraphicsDevice.Viewport.Height / 4 * 4)
                                    {
                                        v = 1;
                                    }
                                }
                                else if (touch.Position.X < GraphicsDevice.Viewport.Width / 8 * 8)
                                {
                                    // Right-column bands in sixths of the height: at 1080 tall, Y
                                    // below 180 gives r1, below 360 gives r2, below 900 gives l1
                                    // and below 1080 gives l2, so l1 covers three sixths.
                                    if (touch.Position.Y < GraphicsDevice.Viewport.Height / 6)
                                    {
                                        r1 = 1;
                                    }
                                    else if (touch.Position.Y < GraphicsDevice.Viewport.Height / 6 * 2)
                                    {
                                        r2 = 1;
                                    }
                                    else if (touch.Position.Y < GraphicsDevice.Viewport.Height / 6 * 5)
                                    {
                                        l1 = 1;
                                    }
                                    else if (touch.Position.Y < GraphicsDevice.Viewport.Height / 6 * 6)
                                    {
                                        l2 = 1;
                                    }
                                }
                            }
                        }


                        // Mode 99 clamps z and x to 9, then sets update when either changes from
                        // its last value and buzzes for 30 ms on a new press when vibrate is 1.
                        if(mode==99)
                        {
                            if (z >= 9) { z = 9; };
                            if (x >= 9) { x = 9; };

                            byte.Parse("0" + z.ToString() + x.ToString());

                            if (z >= 1)
                            {
                                if (last_z!=z)
                                {
                                    if (vibrate == 1)
                                    {
                                        vibrator.Vibrate(30);
                                    }
                                    update = true;
                                }

                                last_z = z;
                            }
                            else
                            {
                                if (last_z != z)
                                { update = true; }

                                last_z = 0;
                            }
                            if (x >= 1)
                            {
                                if (last_x != x)
                                {
                                    if (vibrate == 1)
                                    {
                                        vibrator.Vibrate(30);
                                    }
                                    update = true;
                                }
                                last_x = x;
                            }
                            else
                            {
                                if (last_x != x)
                                { update = true; }
                                last_x = 0;
                            }
                        }
                        else
                        {
                            // Ten button digits followed by six zeros give exactly 16 binary
                            // characters, that is two bytes.
                            string tosend = z.ToString() + x.ToString() + c.ToString() + v.ToString() + r1.ToString() + r2.ToString() + l1.ToString() + l2.ToString() + dleft.ToString() + dright.ToString()+"000000";
                            // A change against last_check sets update, which is used only when
                            // event mode is on.
                            if(tosend!=last_check)
                            {
                                update = true;
                            }
                            last_check = tosend;

                            // Each 8-character slice is parsed in base 2: "1000000000" + "000000"
                            // gives bytes 128 and 0, and dleft alone gives 0 and 128.
                            int numOfBytes = tosend.Length / 8;
                            byte[] bytes = new byte[numOfBytes];
                            for(int i=0;i<numOfBytes;i++)
                            {
                                bytes[i] = Convert.ToByte(tosend.Substring(8 * i, 8), 2);
                            }

                            // In polling mode every pass sends; in event mode only passes with a
                            // changed string send.
                            if(!eventbased || ((eventbased) && (update)))
                            {
                                NetDataWriter writer = new NetDataWriter();
                                writer.Put(bytes);
                                // Unreliable delivery fits because each packet carries the full
                                // state, so the next packet replaces a lost one.
                                server.SendToAll(writer, DeliveryMethod.Unreliable);
                            }
                        }

                        // Incoming commands and connection events are dispatched here, on this
                        // thread, so a change of mode or rate takes effect on the next pass.
                        server.PollEvents();

                        
                        System.Threading.Thread.Sleep(ts);


                    }
                    catch { }
                }
            }).Start();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Back clears running, stops the server and kills the process, so the capture thread
            // cannot keep sending after exit.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                running = false;
                this.server.Stop();
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                Exit();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            Texture2D texture = Content.Load<Texture2D>("1px_white");
            // Half the viewport height, used only for the single divider drawn in the default
            // branch.
            int height = GraphicsDevice.Viewport.Height / 2;
            spriteBatch.Begin();
            // Each branch draws 10-pixel white bars on the region borders used by the same mode in
            // the capture loop.
            if (mode == 2)
            {
                int row_height = GraphicsDevice.Viewport.Height / 6;
                int band_height = GraphicsDevice.Viewport.Height / 4;
                int gap = GraphicsDevice.Viewport.Width / 8;

                // Vertical bars at two, six and eight eighths of the width mark the column borders
                // for mode 2.
                spriteBatch.Draw(texture, new Rectangle(gap * 2, 0, 10, GraphicsDevice.Viewport.Height), Color.White);

                spriteBatch.Draw(texture, new Rectangle(gap * 6, 0, 10, GraphicsDevice.Viewport.Height), Color.White);
                spriteBatch.Draw(texture, new Rectangle(gap * 8, 0, 10, GraphicsDevice.Viewport.Height), Color.White);
                // Bars across the right quarter at one, two, four and five sixths of the height
                // match the r1, r2, l1 and l2 bands.
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 2, row_height, gap * 2, 10), Color.White);
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 2, row_height*2, gap * 2, 10), Color.White);
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 2, row_height * 4, gap * 2, 10), Color.White);
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 2, row_height * 5, gap * 2, 10), Color.White);

                // Width minus six eighths starts these bars at two eighths, and they span four
                // eighths, covering the middle column's z, x, c and v rows.
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 3-gap * 3, band_height, gap * 4, 10), Color.White);
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 3 - gap * 3, band_height * 2, gap * 4, 10), Color.White);
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 3 - gap * 3, band_height * 3, gap * 4, 10), Color.White);
            }
            else if (mode == 3)
            {
                int band_height = GraphicsDevice.Viewport.Height / 4;
                int gap = GraphicsDevice.Viewport.Width / 8;

                // Full-width bars at each quarter of the height match the four mode 3 rows.
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 8, band_height, gap*8, 10), Color.White);
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 8, band_height*2, gap*8, 10), Color.White);
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 8, band_height*3, gap*8, 10), Color.White);
                spriteBatch.Draw(texture, new Rectangle(GraphicsDevice.Viewport.Width - gap * 8, band_height*4, gap*8, 10), Color.White);
            }
            else
            {
                // Every other mode, including 0 and 1, shows one bar across the middle of the
                // screen.
                spriteBatch.Draw(texture, new Rectangle(0, height, GraphicsDevice.Viewport.Width, 10), Color.White);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
