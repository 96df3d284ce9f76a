/*
 * Runs the app end to end, as a user and the PC program would. Each test starts its own Phone and
 * taps a console button to open a screen. It connects a Client, moves and clicks the real mouse or
 * presses keys with xdotool, and then checks the packets the client receives or the pixel colours
 * read back from the screen. Disposing Phone and Client at the end of each using kills the app and
 * closes the connection.
 */
using System.Threading;
using LiteNetLib;
using Xunit;

namespace RhythmRemote.Tests
{
    public class JobTests
    {
        const string White = "#FFFFFF";

        [Fact]
        public void Launcher_ShowsThePageAndAsksForStorage()
        {
            using var phone = new Phone();
            phone.WaitForLine("[AdBanner]");
            phone.WaitForLine("1. Remote");
            phone.WaitForLine("2. Display");
            phone.WaitForLine("permission requested: android.permission.WRITE_EXTERNAL_STORAGE");
        }

        [Fact]
        public void Remote_SendsTheTouchedZonesOfEachMode()
        {
            using var phone = new Phone();
            phone.Tap(1);
            using var client = new Client();
            client.WaitFor();
            // A client that connects with a different key must end up disconnected.
            using (var stranger = new Client("another key"))
            {
                Phone.Until(() => stranger.State == ConnectionState.Disconnected, "the refusal");
            }
            // Mode 0: the top half is z.
            Phone.Until(() => Phone.Colors(640, 362).Contains(White), "the mode 0 border");
            Touch(client, 640, 100, 128, 0);
            // Touch releases the button after the press is seen, so [0, 0] must follow before the
            // mode changes.
            client.WaitFor(0, 0);
            client.Send("mode,3");
            Touch(client, 640, 450, 32, 0);
            client.Send("mode,2");
            Touch(client, 1200, 60, 8, 0);
            Touch(client, 100, 600, 0, 64);
            // 1280 / 8 * 2 + 2 = 322, two pixels right of x = 320, where white must show after the
            // last touches.
            Assert.Contains(White, Phone.Colors(1280 / 8 * 2 + 2, 600));
        }

        /// <summary>
        /// Holds a finger at (x, y) until the client gets the buttons expected there.
        /// </summary>
        static void Touch(Client client, int x, int y, params byte[] expected)
        {
            Phone.Xdotool($"mousemove {x} {y} mousedown 1");
            client.WaitFor(expected);
            Phone.Xdotool("mouseup 1");
        }

        [Fact]
        public void Remote_InEventModeSendsOnlyChanges()
        {
            using var phone = new Phone();
            phone.Tap(1);
            using var client = new Client();
            client.WaitFor();
            client.Send("eventmode,1");
            // Sleeping, clearing, then sleeping again checks that no packet comes in half a second
            // while nothing is touched.
            Thread.Sleep(500);
            client.Packets.Clear();
            Thread.Sleep(500);
            Assert.Empty(client.Packets);

            Phone.Xdotool("mousemove 640 100 mousedown 1");
            client.WaitFor(128, 0);
            // Holding the finger still must send nothing more; only the press and the release
            // count as changes.
            Thread.Sleep(500);
            Assert.Empty(client.Packets);
            Phone.Xdotool("mouseup 1");
            client.WaitFor(0, 0);
        }

        [Fact]
        public void Display_ShowsTheStatusTheScoreAndItsBackground()
        {
            // The phone writes decimals with a comma; the PC program's scores have a dot.
            using var phone = new Phone("de_DE.UTF-8");
            phone.Tap(2);
            // "Not Connected!" reaches past x = 450, "Connected!" does not.
            Phone.Until(() => Phone.Colors(450, 60, 110, 60).Contains(White), "Not Connected!");
            using var client = new Client();
            client.WaitFor();
            Phone.Until(() => !Phone.Colors(450, 60, 110, 60).Contains(White), "Connected!");
            // The shorter text must still show white somewhere between x = 50 and 430.
            Assert.Contains(White, Phone.Colors(50, 60, 380, 60));

            client.Send("d,123.4pp");
            Phone.Until(() => Phone.Colors(640, 500).Contains("#008000"), "Green");
            client.Send("pp3,200");
            Phone.Until(() => Phone.Colors(640, 500).Contains("#006400"), "DarkGreen");
            // Neither message carries a number. The Gray check below only passes if the app goes
            // on handling the messages after them.
            client.Send("pp2,abc");
            client.Send("pp2");
            client.Send("pp,55.5");
            client.Send("d,60pp");
            Phone.Until(() => Phone.Colors(640, 500).Contains("#808080"), "Gray");
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Back_EndsTheGame(int button)
        {
            using var phone = new Phone();
            phone.Tap(button);
            using var client = new Client();
            client.WaitFor();
            // Holding Escape for half a second is the Back key here. The app must then exit within
            // 10 seconds, or WaitForExit returns false.
            Phone.Xdotool("keydown Escape sleep 0.5 keyup Escape");
            Assert.True(phone.Process.WaitForExit(10000));
        }
    }
}
