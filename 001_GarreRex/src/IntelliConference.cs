using System;
using Newtonsoft.Json;
using SocketIOClient;

namespace GarreRex
{
    /// <summary>
    /// Issues conference commands over the Socket.IO client owned by SpeechOne; it holds no
    /// conference state itself.
    /// </summary>
    public class IntelliConference
    {
        private SpeechOne SpeechOne;
        /// <summary>
        /// Only SpeechOne code in this assembly can create it, so it always shares that instance's
        /// connection.
        /// </summary>
        internal IntelliConference(SpeechOne s)
        {
            SpeechOne = s;
        }

        /**
         * Conference creation command
         */
        public void startConference(string number, string lang, string confNum)
        {
            if (SpeechOne.isConnected)
            {
                // Sends only while SpeechOne reports a live connection; otherwise the call does
                // nothing, with no error, queue or retry, so a start issued before connecting is
                // silently lost.
                SpeechOne.IOClient.Emit("startConf", new confObj(number, lang, confNum));
            }
        }

        /**
         * Add the caller to the meeting
         */
        public void addCaller(string number, string lang)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("addCaller", new addCallerObj(number, lang));
            }
        }

        /**
         * Mute all the caller except for the initiated user
         */
        public void muteAll()
        {
            if (SpeechOne.isConnected)
            {
                // Sends null as the payload: this unnumbered form acts on every caller, while
                // mute(number) targets one caller through the same pattern of events.
                SpeechOne.IOClient.Emit("muteAll", null);
            }
        }

        /**
         * Unmute all the caller except for the initiated user
         */
        public void unmuteAll()
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("unmuteAll", null);
            }
        }

        /**
         * Enable ASR of initiated user
         */
        public void enableASR()
        {
            if (SpeechOne.isConnected)
            {
                // This overload and enableASR(number) share the event name; the payload decides
                // the target, null for the initiated user and a numberObj for a given number.
                SpeechOne.IOClient.Emit("enableASR", null);
            }
        }

        /**
         * Enable ASR of the number specified
         */
        public void enableASR(string number)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("enableASR", new numberObj(number));
            }
        }

        /**
         * Disable ASR of the initiated user
         */
        public void disableASR()
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("disableASR", null);
            }
        }

        /**
         * Disable ASR of the number specified
         */
        public void disableASR(string number)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("disableASR", new numberObj(number));
            }
        }

        /**
         * Enable ASR of all users
         */
        public void enableGlobalASR()
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("enableGlobalASR", null);
            }
        }

        /**
         * Disable ASR of all users
         */
        public void disableGlobalASR()
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("disableGlobalASR", null);
            }
        }

        /**
         * Join a conference of a given conference number, PIN and language
         */
        public void joinConference(string confNum, string pin, string lang)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("joinConf", new joinConfObj(confNum, pin, lang));
            }
        }

        /**
         * Change the conference audio language
         */
        public void changeConfLang(string lang)
        {
            if (SpeechOne.isConnected)
            {
                // Reuses changeLangObj, the payload of the call-level "changeLang" event, so
                // renaming its field changes both events' JSON.
                SpeechOne.IOClient.Emit("changeConfLang", new changeLangObj() { langCode = lang });
            }
        }

        /**
         * Get the callers list in conference
         */
        public void getCallersList()
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("getCallersList", null);
            }
        }

        /**
         * Mute self
         */
        public void mute()
        {
            if (SpeechOne.isConnected)
            {
                // "mute" with a null payload applies to self; the numbered overload sends the same
                // event with {"number": ...}.
                SpeechOne.IOClient.Emit("mute", null);
            }
        }

        /**
         * Mute given number
         */
        public void mute(string number)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("mute", new numberObj(number));
            }
        }

        /**
         * Unmute self
         */
        public void unmute()
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("unmute", null);
            }
        }

        /**
         * Unmute given number
         */
        public void unmute(string number)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("unmute", new numberObj(number));
            }
        }

        /**
         * Kicks off the given number from the conference
         */
        public void kick(string number)
        {
            if (SpeechOne.isConnected)
            {
                SpeechOne.IOClient.Emit("kick", new numberObj(number));
            }
        }

        /**
         * Self leaves the conference
         */
        public void leaveConference()
        {
            if (SpeechOne.isConnected)
            {
                // Like every method here, this is fire-and-forget: nothing confirms the leave, and
                // nothing is sent while disconnected.
                SpeechOne.IOClient.Emit("leaveConf", null);
            }
        }
    }

    /// <summary>
    /// Conference object
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class confObj
    {

        [JsonProperty]
        internal string number;
        [JsonProperty]
        internal string lang;
        [JsonProperty]
        internal string confNum;

        public confObj(string n, string l, string c)
        {
            this.number = n;
            this.lang = l;
            this.confNum = c;
        }

        /// <summary>
        /// Serializes an object into a JSON string
        /// </summary>
        internal String ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Deserializes a JSON string into an object
        /// </summary>
        internal static confObj Deserialize(String jsonString)
        {
            return JsonConvert.DeserializeObject<confObj>(jsonString);
        }

    }

    /// <summary>
    /// Add caller object
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class addCallerObj
    {

        /// <summary>
        /// The field is named phoneNum, so this payload uses the key "phoneNum" while the other
        /// payloads use "number"; renaming either changes the wire format.
        /// </summary>
        [JsonProperty]
        internal string phoneNum;
        [JsonProperty]
        internal string lang;

        public addCallerObj(string n, string l)
        {
            this.phoneNum = n;
            this.lang = l;
        }

        /// <summary>
        /// Serializes an object into a JSON string
        /// </summary>
        internal String ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Deserializes a JSON string into an object
        /// </summary>
        internal static addCallerObj Deserialize(String jsonString)
        {
            return JsonConvert.DeserializeObject<addCallerObj>(jsonString);
        }

    }

    /// <summary>
    /// Number object
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class numberObj
    {

        /// <summary>
        /// Shared payload for enableASR, disableASR, mute, unmute and kick; a null number still
        /// serializes as {"number":null}.
        /// </summary>
        [JsonProperty]
        internal string number;

        public numberObj(string n)
        {
            this.number = n;
        }

        /// <summary>
        /// Serializes an object into a JSON string
        /// </summary>
        internal String ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Deserializes a JSON string into an object
        /// </summary>
        internal static numberObj Deserialize(String jsonString)
        {
            return JsonConvert.DeserializeObject<numberObj>(jsonString);
        }

    }

    /// <summary>
    /// Join conference object
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class joinConfObj
    {

        [JsonProperty]
        internal string confNum;
        /// <summary>
        /// The PIN travels in the JSON payload as given, with no checks here on format or length.
        /// </summary>
        [JsonProperty]
        internal string pin;
        [JsonProperty]
        internal string lang;

        public joinConfObj(string c, string p, string l)
        {
            this.confNum = c;
            this.pin = p;
            this.lang = l;
        }

        /// <summary>
        /// Serializes an object into a JSON string
        /// </summary>
        internal String ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Deserializes a JSON string into an object
        /// </summary>
        internal static joinConfObj Deserialize(String jsonString)
        {
            return JsonConvert.DeserializeObject<joinConfObj>(jsonString);
        }

    }


}
