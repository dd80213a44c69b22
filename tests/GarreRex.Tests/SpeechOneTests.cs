/*
 * Drives SpeechOne against the local Socket.IO server that ServerFixture starts once for the
 * class. Each test reads what SpeechOne raises, in order, through a Recorder. The server reports
 * every event it receives as a log line (Got builds the expected line), and for some commands it
 * then answers with call events. Server address and TLS come from environment variables, which are
 * read when a SpeechOne is constructed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GarreRex;
using Xunit;
using static GarreRex.Tests.Recorder;

namespace GarreRex.Tests
{
    public class SpeechOneTests : IClassFixture<ServerFixture>
    {
        private const string Email = "ann@example.com";
        private const string Key = "key-1";

        /// <summary>
        /// Asserts the connect event and the auth echo, so a caller's later Next calls begin after
        /// authentication.
        /// </summary>
        private static SpeechOne Connected(out Recorder recorder)
        {
            var speechOne = new SpeechOne(Email, Key);
            recorder = new Recorder(speechOne);
            speechOne.connect();
            Assert.Equal("connect", recorder.Next());
            Assert.Equal(Got("auth", "{\"email\":\"ann@example.com\",\"key\":\"key-1\"}"), recorder.Next());
            return speechOne;
        }

        /// <summary>
        /// A SpeechOne made with other settings than the fixture's, which are put back at once.
        /// </summary>
        private static SpeechOne CreatedWith(string server, string ssl)
        {
            // Environment variables are shared by the whole process. The finally block restores
            // the fixture's values even if the constructor throws, so the other tests still reach
            // the fixture's server.
            Environment.SetEnvironmentVariable("SPEECHONE_SERVER", server);
            Environment.SetEnvironmentVariable("SPEECHONE_SSL", ssl);
            try
            {
                return new SpeechOne(Email, Key);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SPEECHONE_SERVER", "127.0.0.1");
                Environment.SetEnvironmentVariable("SPEECHONE_SSL", "false");
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ConnectAuthenticatesWithTheCredentialsGivenEitherWay(bool inConstructor)
        {
            // The parameterless constructor, followed by connect(email, key), must send the same
            // auth payload as the credentials constructor.
            var speechOne = inConstructor ? new SpeechOne(Email, Key) : new SpeechOne();
            var recorder = new Recorder(speechOne);
            if (inConstructor)
            {
                speechOne.connect();
            }
            else
            {
                speechOne.connect(Email, Key);
            }

            Assert.True(speechOne.isOpen());
            Assert.Equal("connect", recorder.Next());
            Assert.Equal(Got("auth", "{\"email\":\"ann@example.com\",\"key\":\"key-1\"}"), recorder.Next());
            speechOne.disconnect();
        }

        [Fact]
        public void DisconnectClosesTheConnection()
        {
            Recorder recorder;
            var speechOne = Connected(out recorder);

            speechOne.disconnect();

            Assert.False(speechOne.isOpen());
            // Skips any log lines. When Next times out it returns null, which ends the loop, and
            // the assertion below then fails.
            string next;
            while ((next = recorder.Next()) != null && next != "disconnect")
            {
            }
            Assert.Equal("disconnect", next);
            // A further two seconds with no event shows that nothing follows the disconnect.
            Assert.Null(recorder.Next(2));
        }

        [Fact]
        public void CallCommandsReachThePlatformAndItsAnswersComeBackAsEvents()
        {
            Recorder recorder;
            var speechOne = Connected(out recorder);
            var call = speechOne.remoteMicrophone;

            call.dial("+15550100", "en-US");
            Assert.Equal(Got("dial", "{\"number\":\"+15550100\",\"lang\":\"en-US\"}"), recorder.Next());
            // The server echoes the dial and then answers it with PickUp.
            Assert.Equal("callEvent PickUp", recorder.Next());

            call.changeLanguage("es-ES");
            Assert.Equal(Got("changeLang", "{\"langCode\":\"es-ES\"}"), recorder.Next());
            Assert.Equal("callControl LanguageChanged", recorder.Next());

            call.sendDTMF("5");
            Assert.Equal(Got("sendDTMF", "{\"dtmf\":\"5\"}"), recorder.Next());

            call.playText("Hola", "es-ES");
            Assert.Equal(Got("playText", "{\"text\":\"Hola\",\"lang\":\"es-ES\"}"), recorder.Next());
            // playText is answered with FilePlayed and then with a transcription of the same text.
            Assert.Equal("callControl FilePlayed", recorder.Next());
            Assert.Equal("transcription Hola", recorder.Next());

            call.endCall();
            Assert.Equal(Got("endCall", "{\"end\":true}"), recorder.Next());
            Assert.Equal("callEvent HangUp", recorder.Next());
            speechOne.disconnect();
        }

        [Fact]
        public void ConferenceCommandsSendTheirPayloads()
        {
            Recorder recorder;
            var speechOne = Connected(out recorder);
            var conference = speechOne.intelliConference;

            conference.startConference("+15550100", "en-US", "77");
            Assert.Equal(Got("startConf", "{\"number\":\"+15550100\",\"lang\":\"en-US\",\"confNum\":\"77\"}"), recorder.Next());
            conference.addCaller("+15550101", "fr-FR");
            Assert.Equal(Got("addCaller", "{\"phoneNum\":\"+15550101\",\"lang\":\"fr-FR\"}"), recorder.Next());
            conference.mute();
            // Without a number, mute and enableASR send a null payload, which the echo shows as
            // null. With a number they send {"number": ...}.
            Assert.Equal(Got("mute", "null"), recorder.Next());
            conference.mute("+15550101");
            Assert.Equal(Got("mute", "{\"number\":\"+15550101\"}"), recorder.Next());
            conference.enableASR();
            Assert.Equal(Got("enableASR", "null"), recorder.Next());
            conference.enableASR("+15550101");
            Assert.Equal(Got("enableASR", "{\"number\":\"+15550101\"}"), recorder.Next());
            conference.joinConference("77", "1234", "en-US");
            Assert.Equal(Got("joinConf", "{\"confNum\":\"77\",\"pin\":\"1234\",\"lang\":\"en-US\"}"), recorder.Next());
            conference.changeConfLang("de-DE");
            Assert.Equal(Got("changeConfLang", "{\"langCode\":\"de-DE\"}"), recorder.Next());
            Assert.Equal("callControl LanguageChanged", recorder.Next());
            speechOne.disconnect();
        }

        [Fact]
        public void AnErrFromThePlatformReachesOnError()
        {
            Recorder recorder;
            var speechOne = Connected(out recorder);

            // An empty number makes the server answer with an err event. onError receives its raw
            // packet text: the event name followed by the message.
            speechOne.remoteMicrophone.dial("", "en-US");

            Assert.Equal(Got("dial", "{\"number\":\"\",\"lang\":\"en-US\"}"), recorder.Next());
            Assert.Equal("error [\"err\",\"dial: no number to call\"]", recorder.Next());
            speechOne.disconnect();
        }

        [Fact]
        public void AConnectionErrorReachesOnErrorThroughTheCredentialsConstructor()
        {
            var speechOne = CreatedWith("127.0.0.2", "false");
            var recorder = new Recorder(speechOne);

            speechOne.connect();

            Assert.False(speechOne.isOpen());
            Assert.StartsWith("error Cannot connect", recorder.Next());
        }

        [Fact]
        public void ConnectOpensATlsConnectionUnlessTurnedOff()
        {
            // The listener takes the address and port that SpeechOne connects to. It only reads
            // the first byte and never answers.
            var listener = new TcpListener(IPAddress.Parse("127.0.0.3"), 8000);
            listener.Start();
            // A null SSL setting removes the variable, so TLS stays on by default.
            var speechOne = CreatedWith("127.0.0.3", null);
            var firstByte = Task.Run(() =>
            {
                using (var connection = listener.AcceptTcpClient())
                {
                    return connection.GetStream().ReadByte();
                }
            });

            speechOne.connect();

            // A TLS handshake record, where plain HTTP would start with "GET".
            Assert.Equal(0x16, firstByte.Result);
            listener.Stop();
        }

        [Fact]
        public void CommandsSentWhileNotConnectedSendNothing()
        {
            var speechOne = new SpeechOne(Email, Key);
            var recorder = new Recorder(speechOne);
            // Both commands are sent before connect. The assertions below show that the first echo
            // after auth is the sendDTMF sent once connected.
            speechOne.remoteMicrophone.dial("+15550100", "en-US");
            speechOne.intelliConference.muteAll();

            speechOne.connect();
            speechOne.remoteMicrophone.sendDTMF("1");

            Assert.Equal("connect", recorder.Next());
            Assert.Equal(Got("auth", "{\"email\":\"ann@example.com\",\"key\":\"key-1\"}"), recorder.Next());
            Assert.Equal(Got("sendDTMF", "{\"dtmf\":\"1\"}"), recorder.Next());
            speechOne.disconnect();
        }

        [Fact]
        public void ConnectWithAnEmptyKeyDoesNotConnect()
        {
            // With an empty key, connect neither opens the connection nor raises any event within
            // one second.
            var speechOne = new SpeechOne(Email, "");
            var recorder = new Recorder(speechOne);

            speechOne.connect();

            Assert.False(speechOne.isOpen());
            Assert.Null(recorder.Next(1));
        }
    }
}
