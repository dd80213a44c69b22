using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GarreRex;

namespace GarreRex.Tests
{
    /// <summary>
    /// Runs the SpeechOne stand-in (stubs/speechone-server) for the tests and points SpeechOne at it,
    /// over plain HTTP as the stand-in serves.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly Process server;

        public ServerFixture()
        {
            var root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            server = new Process();
            server.StartInfo = new ProcessStartInfo("node", Path.Combine(root, "stubs", "speechone-server", "server.js"))
            {
                RedirectStandardOutput = true,
            };
            var listening = new ManualResetEventSlim();
            server.OutputDataReceived += (sender, e) => listening.Set();
            server.Start();
            server.BeginOutputReadLine();
            listening.Wait(TimeSpan.FromSeconds(20));
            Environment.SetEnvironmentVariable("SPEECHONE_SERVER", "127.0.0.1");
            Environment.SetEnvironmentVariable("SPEECHONE_SSL", "false");
        }

        public void Dispose()
        {
            server.Kill();
            server.Dispose();
        }
    }

    /// <summary>
    /// Everything a SpeechOne raises, in order, one line each.
    /// </summary>
    public class Recorder
    {
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();

        public Recorder(SpeechOne speechOne)
        {
            speechOne.onConnect += (client, e) => events.Add("connect");
            speechOne.onDisconnect += (client, e) => events.Add("disconnect");
            speechOne.onCallEvent += (client, e) => events.Add("callEvent " + e.getEvent());
            speechOne.onCallControl += (client, e) => events.Add("callControl " + e.getControl());
            speechOne.onTranscription += (client, e) => events.Add("transcription " + e.getTranscription());
            speechOne.onError += (client, e) => events.Add("error " + e.getData());
            speechOne.onLogMessage += (client, message) => events.Add("log " + message);
        }

        /// <summary>
        /// The next event, or null when none comes in time.
        /// </summary>
        public string Next(int seconds = 10)
        {
            string item;
            return events.TryTake(out item, TimeSpan.FromSeconds(seconds)) ? item : null;
        }

        /// <summary>
        /// How the stand-in reports an event it got: its name and its JSON payload.
        /// </summary>
        public static string Got(string name, string payload)
        {
            return "log {\"name\":\"message\",\"args\":[{\"event\":\"" + name + "\",\"data\":" + payload + "}]}";
        }
    }
}
