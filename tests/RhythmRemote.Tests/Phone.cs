/*
 * Drives the app and the screen from outside for JobTests. Phone runs the built app with dotnet
 * run, records each line the app writes, and taps a button by writing its number to the app's
 * input. Until polls a condition every 20 ms and fails after 10 seconds, and every waiting helper
 * goes through it. Client plays the PC program over LiteNetLib and queues each packet's bytes as
 * they arrive.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RhythmRemote.Tests
{
    /// <summary>
    /// The app, started as the README starts it; its console is the launcher page.
    /// </summary>
    sealed class Phone : IDisposable
    {
        public readonly Process Process;
        readonly List<string> lines = new List<string>();

        public Phone(string language = "C.UTF-8")
        {
            // Five levels up from bin/<configuration>/<framework> in the test project is the
            // repository's root, which holds src.
            var src = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "src");
            // With --no-build, the app must already be built.
            Process = Process.Start(new ProcessStartInfo("dotnet", "run --no-build --project " + src)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Environment = { ["LANG"] = language }
            });
            // Lines arrive on another thread, so the list is locked here and in WaitForLine.
            Process.OutputDataReceived += (sender, e) => { lock (lines) { lines.Add(e.Data); } };
            Process.BeginOutputReadLine();
        }

        public void WaitForLine(string line)
        {
            Until(() => { lock (lines) { return lines.Contains(line); } }, line);
        }

        public void Tap(int button)
        {
            WaitForLine("2. Display");
            Process.StandardInput.WriteLine(button);
        }

        public void Dispose()
        {
            // Killing the whole tree ends the app that dotnet run started, not just dotnet.
            Process.Kill(true);
            Process.WaitForExit();
        }

        public static void Until(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition is checked before the time, so it can still pass on the last try.
                // After 10 s the test fails, naming what it waited for.
                Assert.True(watch.Elapsed.TotalSeconds < 10, "waited for " + what);
                Thread.Sleep(20);
            }
        }

        public static void Xdotool(string arguments)
        {
            Process.Start("xdotool", arguments).WaitForExit();
        }

        /// <summary>
        /// The screen's pixels in that rectangle, as ImageMagick writes them, each with its #RRGGBB.
        /// </summary>
        public static string Colors(int x, int y, int width = 1, int height = 1)
        {
            // With -depth 8, each pixel is written as #RRGGBB. Callers use Contains, so one
            // matching pixel in the rectangle is enough.
            var import = Process.Start(new ProcessStartInfo("import", $"-window root -crop {width}x{height}+{x}+{y} -depth 8 txt:-")
            {
                RedirectStandardOutput = true
            });
            var text = import.StandardOutput.ReadToEnd();
            import.WaitForExit();
            return text;
        }
    }

    /// <summary>
    /// The PC program's side: a LiteNetLib client on 127.0.0.1:9050.
    /// </summary>
    sealed class Client : IDisposable
    {
        public readonly ConcurrentQueue<byte[]> Packets = new ConcurrentQueue<byte[]>();
        readonly NetManager manager;
        readonly NetPeer peer;

        public Client(string key = "test")
        {
            var listener = new EventBasedNetListener();
            listener.NetworkReceiveEvent += (peer, reader, channel, deliveryMethod) => Packets.Enqueue(reader.GetRemainingBytes());
            // UnsyncedEvents raises events on LiteNetLib's own thread, because nothing here calls
            // PollEvents; hence the concurrent queue.
            manager = new NetManager(listener) { UnsyncedEvents = true };
            manager.Start();
            peer = manager.Connect("127.0.0.1", 9050, key);
        }

        public ConnectionState State => peer.ConnectionState;

        public void Send(string message)
        {
            var writer = new NetDataWriter();
            writer.Put(message);
            peer.Send(writer, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Waits until a packet with these bytes comes, passing over the ones before it.
        /// </summary>
        public void WaitFor(params byte[] expected)
        {
            Phone.Until(() =>
            {
                // Packets that don't match are dequeued and lost to any later WaitFor. With no
                // bytes expected, only an empty packet matches.
                while (Packets.TryDequeue(out var packet))
                {
                    if (packet.SequenceEqual(expected))
                    {
                        return true;
                    }
                }
                return false;
            }, "[" + string.Join(", ", expected) + "]");
        }

        public void Dispose()
        {
            manager.Stop();
        }
    }
}
