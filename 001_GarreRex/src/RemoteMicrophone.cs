using System;

using Newtonsoft.Json;
using SocketIOClient;

namespace GarreRex
{
    /// <summary>
    /// Class to manage remote phone calls
    /// </summary>
    public class RemoteMicrophone
    {
        /// <summary>
        /// Borrowed from the owner; this class uses SpeechOne's connection flag and client and
        /// never opens or closes the connection.
        /// </summary>
        private SpeechOne SpeechOne;

        internal RemoteMicrophone(SpeechOne s)
        {
            this.SpeechOne = s;
        }

        /// <summary>
        /// Call the specified number with the given language - Start the SpeechOne session
        /// </summary>
        /// <param name="number">Destination number: Include the country code. If it is US, it can be skipped as default country.</param>
        /// <param name="language">Code for the right language. Ex: es-ES</param>
        public void dial(string number, string language)
        {
            if (SpeechOne.isConnected)
            {
                // Skipped entirely when not connected, so a dial made too early fails silently and
                // returns normally.
                SpeechOne.IOClient.Emit("dial", new dialObj() { number = number, lang = language });
            }
        }


        /// <summary>
        /// Change the language for caller and callee
        /// </summary>
        /// <param name="langCode">The new language code after the change is applied</param>

        public void changeLanguage(string langCode)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("changeLang", new changeLangObj() { langCode = langCode });
            }
        }

        /// <summary>
        /// Send a DTMF signal
        /// </summary>
        /// <param name="DTMF">DTMF char to be sent</param>
        public void sendDTMF(string DTMF)
        {
            if (SpeechOne.isConnected)
            {
                // The string goes out as given; nothing here limits it to one key or to keypad
                // characters.
                SpeechOne.IOClient.Emit("sendDTMF", new sendDTMFObj() { dtmf = DTMF });
            }
        }

        /// <summary>
        /// Play the provided text to the callee - Text to Speech
        /// </summary>
        /// <param name="text">String to play</param>
        /// <param name="langCode">Language to play the text in</param>
        public void playText(string text, string langCode)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("playText", new playTextObj() { text = text, lang = langCode});
            }
        }

        /// <summary>
        /// Ends the phone call and closes the SpeechOne session
        /// </summary>
        public void endCall()
        {
            if (SpeechOne.isConnected)
            {
                // Sends end=true as the payload even though the event name already means end; the
                // local connection stays open after this call.
                SpeechOne.IOClient.Emit("endCall", new endCallObj() { end = true});
            }

        }

    }

}
