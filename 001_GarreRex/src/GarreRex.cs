/*
 * Wraps a Socket.IO client connection to a speech service endpoint and turns the messages it
 * receives into typed .NET events. Each SpeechOne instance builds its client from a URL assembled
 * from environment settings. It attaches its socket handlers once, at construction, and sends the
 * stored email and key as an "auth" message whenever the socket reports a connection. Incoming
 * callEvent, callControl and transcription payloads are parsed by the Deserialize methods of their
 * payload types. Each is then handed to subscribers inside a small event-argument object that
 * carries the user's email. The connected flag is shared between the socket callbacks and the
 * public connect, disconnect and isOpen methods.
 */
using SocketIOClient;
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarreRex
{
    /// <summary>
    /// Holds the credentials, the socket client and the connected flag; both feature objects
    /// receive this instance when it is constructed.
    /// </summary>
    public class SpeechOne
    {
        /// <summary>
        /// API key sent in the auth message; both connect overloads decline to open the socket
        /// while it is null or empty.
        /// </summary>
        internal string key { get; set; }
        /// <summary>
        /// Email used as the auth identity and copied into every event-argument object this client
        /// raises.
        /// </summary>
        internal string userID { get; set; }

        /// <summary>
        /// Host comes from the SPEECHONE_SERVER environment variable when it is set, otherwise a
        /// fixed default. Field initializers run before either constructor body, so getServerURL
        /// already sees this value, the port and isSSL.
        /// </summary>
        private string serverAddress = Environment.GetEnvironmentVariable("SPEECHONE_SERVER") ?? "203.0.113.10";
        private int port = 8000;
        
        public IntelliConference intelliConference;
        public RemoteMicrophone remoteMicrophone;

        /// <summary>
        /// Socket client created once per instance from getServerURL(), so its target is fixed when
        /// the object is built.
        /// </summary>
        internal Client IOClient;
        /// <summary>
        /// Any value other than exactly "false", including an unset variable, selects https. For
        /// example "False" still gives https because the comparison is case-sensitive.
        /// </summary>
        private bool isSSL = Environment.GetEnvironmentVariable("SPEECHONE_SSL") != "false";
        /// <summary>
        /// Set true in the socket's connect callback and false on a remote disconnect or in
        /// disconnect(); connect() checks it to avoid connecting twice.
        /// </summary>
        internal bool isConnected;

        /// <summary>
        /// Every event passes this client as the sender, so one handler can serve several
        /// instances.
        /// </summary>
        public delegate void ConnectHandler(SpeechOne client, EventArgs e);
        public event ConnectHandler onConnect;

        public delegate void DisconnectHandler(SpeechOne client, EventArgs e);
        public event DisconnectHandler onDisconnect;

        public delegate void ErrorHandler(SpeechOne client, errorEventArgs e);
        public event ErrorHandler onError;

        public delegate void LogHandler(SpeechOne client, string message);
        public event LogHandler onLogMessage;

        public delegate void CallControlHandler(SpeechOne client, callControlEventArgs e);
        public event CallControlHandler onCallControl;

        public delegate void CallEventHandler(SpeechOne client, callEventEventArgs e);
        public event CallEventHandler onCallEvent;

        public delegate void TranscriptionHandler(SpeechOne client, transcriptionEventArgs e);
        public event TranscriptionHandler onTranscription;

        /// <summary>
        /// SpeechOne Client object to interact with the SpeechOne endpoint. This is the main object 
        /// to create in order to begin interacting with the platform. It can be given its
        /// authentication information from the constructor or with the separate connect() method.
        /// </summary>
        public SpeechOne()
        {
            intelliConference = new IntelliConference(this);
            remoteMicrophone = new RemoteMicrophone(this);
            isConnected = false;
            // Handlers are attached before any connect call. The key and userID are read inside
            // the callback, so credentials set later through connect(uName, key) are the ones
            // sent.
            IOClient = new Client(getServerURL());
            IOClient.Error += IOClient_Error;
            setListeners();
        }

        /// <summary>
        /// Forwards transport errors from the socket library to onError with the library's message
        /// text; nothing is raised when no handler is subscribed.
        /// </summary>
        private void IOClient_Error(object sender, ErrorEventArgs e)
        {
            if (onError != null)
            {
                onError(this, new errorEventArgs(userID, e.Message));
            }
        }

        /// <summary>
        /// Creates a SpeechOne Client object to interact with the SpeechOne endpoint.
        /// To use this method, include the user's email address and the affiliated 
        /// API key. If incorrect, the authentication will fail.
        /// </summary>
        /// <param name="email">
        /// email address of the user account on SpeechOne
        /// </param>
        /// <param name="credKey">
        /// API key of the user account on SpeechOne
        /// </param>
        public SpeechOne(string email, string credKey)
        {
            intelliConference = new IntelliConference(this);
            remoteMicrophone = new RemoteMicrophone(this);
            // Credentials are only stored here; no connection is attempted until connect() is
            // called.
            key = credKey;
            userID = email;
            IOClient = new Client(getServerURL());
            IOClient.Error += IOClient_Error;
            setListeners();
        }

        private void setListeners()
        {
            // onConnect fires before the flag is set and before auth is sent, so a handler that
            // calls isOpen() at this point still sees false.
            IOClient.On("connect", (onCon) =>
            {
                if (onConnect != null)
                {
                    EventArgs e = new EventArgs();
                    onConnect(this, e);
                }
                isConnected = true;
                authObj authentication = new authObj();
                authentication.email = userID;
                authentication.key = key;
                // Authentication is sent on every connect event the socket reports, using the
                // credentials stored at that moment.
                IOClient.Emit("auth", authentication);
            });

            IOClient.On("disconnect", (onDis) =>
            {
                if (onDisconnect != null)
                {
                    EventArgs e = new EventArgs();
                    onDisconnect(this, e);
                }
                isConnected = false;
            });

            IOClient.On("callEvent", (data) =>
            {
                if (onCallEvent != null)
                {
                    // Only the first message argument is read. A null first argument still raises
                    // onCallEvent, with an empty type string.
                    var test = ((object[])data.Json.Args)[0];
                    if (test != null)
                    {
                        // The argument's string form goes to callEventObj.Deserialize, and only
                        // its type value reaches subscribers.
                        var serData = ((object[])data.Json.Args)[0].ToString();
                        callEventObj newCallEvent = callEventObj.Deserialize(serData);
                        callEventEventArgs newEvent = new callEventEventArgs(this.userID, newCallEvent.type);
                        onCallEvent(this, newEvent);

                    }
                    else
                    {
                        callEventEventArgs newEvent = new callEventEventArgs(this.userID, "");
                        onCallEvent(this, newEvent);
                    }
                }
            });

            IOClient.On("callControl", (data) =>
            {
                if (onCallControl != null)
                {
                    // Same pattern as callEvent: a null first argument yields an empty control
                    // type rather than no event.
                    var test = ((object[])data.Json.Args)[0];
                    if (test != null)
                    {
                        var serData = ((object[])data.Json.Args)[0].ToString();
                        callControlObj newCallEvent = callControlObj.Deserialize(serData);
                        callControlEventArgs newEvent = new callControlEventArgs(this.userID, newCallEvent.type);
                        onCallControl(this, newEvent);
                    }
                    else
                    {
                        callControlEventArgs newEvent = new callControlEventArgs(this.userID, "");
                        onCallControl(this, newEvent);
                    }
                }
            });

            IOClient.On("transcription", (data) =>
            {
                if (onTranscription != null)
                {
                    var test = ((object[])data.Json.Args)[0];
                    if (test != null)
                    {
                        var serData = ((object[])data.Json.Args)[0].ToString();
                        transcriptionObj newCallEvent = transcriptionObj.Deserialize(serData);
                        // Only the text value is passed on; getTranscription() turns a null text
                        // into an empty string.
                        transcriptionEventArgs newEvent = new transcriptionEventArgs(this.userID, newCallEvent.text);
                        onTranscription(this, newEvent);
                    }
                    else
                    {
                        transcriptionEventArgs newEvent = new transcriptionEventArgs(this.userID, "");
                        onTranscription(this, newEvent);
                    }
                }
            });

            IOClient.On("err", (data) =>
            {
                if (onError != null)
                {
                    // Server-sent "err" messages use the raw socket message as the error text,
                    // whereas IOClient_Error uses the library's message.
                    errorEventArgs newEvent = new errorEventArgs(this.userID, data.RawMessage);
                    onError(this, newEvent);
                }
            });

            IOClient.On("message", (data) =>
            {
                if (onLogMessage != null)
                {
                    // The whole JSON payload is passed on as a string, not parsed into a type.
                    string newMessage = data.Json.ToJsonString();
                    onLogMessage(this, newMessage);
                }
            });
        }
        private String getServerURL()
        {

            String serverURL = (isSSL) ? "https://" : "http://";

            serverURL = serverURL + serverAddress + ":" + port.ToString() + "/";

            return serverURL;
        }

        /// <summary>
        /// Attempts to connect to the SpeechOne endpoint and authenticate using stored auth info.
        /// </summary>
        public void connect()
        {
            // Connect() is called only when a key is stored and the flag is false. A missing key
            // or an existing connection returns without doing anything, and the caller is told of
            // no outcome. Authentication follows later, in the connect callback.
            if ((!string.IsNullOrEmpty(this.key)) && (!isConnected))
            {
                this.IOClient.Connect();
                if (this.IOClient.IsConnected)
                {
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.key))
                {
                    return;
                }
                else if (isConnected)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Attempts to connect to the SpeechOne endpoint and authenticate using the 
        /// supplied authentication information.
        /// </summary>
        /// <param name="uName">
        /// email address of the user account on SpeechOne
        /// </param>
        /// <param name="key">
        /// API key of the user account on SpeechOne
        /// </param>
        public void connect(string uName, string key)
        {
            // Overwrites the stored credentials even while connected; the new values are sent on
            // the next connect event.
            userID = uName;
            this.key = key;
            if ((!string.IsNullOrEmpty(this.key)) && (!isConnected))
            {
                this.IOClient.Connect();
                if (this.IOClient.IsConnected)
                {
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.key))
                {
                    return;
                }
                else if (isConnected)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Disconnects this SpeechOne client from the platform.
        /// </summary>
        public void disconnect()
        {
            // Does nothing unless the flag is set. It emits dcUser before closing the socket,
            // clears the flag, and raises onDisconnect directly.
            if (isConnected)
            {
                IOClient.Emit("dcUser", null);
                isConnected = false;
                IOClient.Close();
                if (onDisconnect != null)
                {
                    EventArgs e = new EventArgs();
                    onDisconnect(this, e);
                }

            }
        }

        /// <summary>
        /// Returns the socket open state. If the socket is open,
        /// it is considered authenticated and ready for use.
        /// Socket open state will change with disconnect and remote disconnections.
        /// </summary>
        /// <returns>
        /// Boolean - Socket open state
        /// </returns>
        public Boolean isOpen()
        {
            // Reflects only the local flag, which becomes true in the connect callback before any
            // reply to the auth message. True therefore does not by itself show that
            // authentication succeeded.
            return isConnected;
        }
    }

    /// <summary>
    /// Base for every event-argument type here. It records the user email, and isAuth starts false
    /// in every instance.
    /// </summary>
    public class SpeechOneEventArgs : EventArgs
    {
        protected bool isAuth { get; set; }

        private string userID { get; set; }

        protected SpeechOneEventArgs(string uid)
        {
            isAuth = false;
            this.userID = uid;
        }
    }

    public class errorEventArgs : SpeechOneEventArgs
    {
        private enum ErrorType
        {
            ServerTimeout
        }
        private ErrorType type { get; set; }
        private string data;
        /// <summary>
        /// Only the message text is kept, and getData() returns it exactly as given, which may be
        /// null.
        /// </summary>
        public errorEventArgs(string authEmail, string errorText) : base(authEmail)
        {
            this.data = errorText;
        }

        public string getData()
        {
            return this.data;
        }
    }

    public class callControlEventArgs : SpeechOneEventArgs
    {
        private enum ControlType
        {
            FilePlayed,
            LanguageChanged
        }
        private ControlType type { get; set; }
        private string controlType { get; set; }
        public callControlEventArgs(string authEmail, string type) : base(authEmail)
        {
            this.controlType = type;
        }

        /// <summary>
        /// Returns an empty string in place of null, so subscribers get "" both for a missing
        /// payload and for a null parsed type.
        /// </summary>
        public string getControl()
        {
            if (controlType == null)
            {
                return string.Empty;
            }
            else
            {
                return controlType;
            }

        }
    }


    public class callEventEventArgs : SpeechOneEventArgs
    {
        private enum EventType
        {
            StartSpeaking,
            StopSpeaking,
            PickUp,
            HangUp
        }
        private EventType type { get; set; }
        private string eventType { get; set; }
        public callEventEventArgs(string authEmail, string type) : base(authEmail)
        {
            this.eventType = type;
        }

        /// <summary>
        /// Same null-to-empty rule as getControl, applied to the call event type.
        /// </summary>
        public string getEvent()
        {
            if (eventType == null)
            {
                return string.Empty;
            }
            else
            {
                return eventType;
            }
        }

    }

    public class transcriptionEventArgs : SpeechOneEventArgs
    {
        private string transctiption { get; set; }
        public transcriptionEventArgs(string authEmail, string text) : base(authEmail)
        {
            this.transctiption = text;
        }

        /// <summary>
        /// Null text becomes an empty string, so subscribers never receive null from this method.
        /// </summary>
        public string getTranscription()
        {
            if (transctiption == null)
            {
                return string.Empty;
            }
            else
            {
                return transctiption;
            }
        }

    }

    /// <summary>
    /// OptIn serialization writes only members marked JsonProperty, so the internal email and key
    /// properties become the JSON fields "email" and "key".
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class authObj
    {
        [JsonProperty]
        internal string email { get; set; }
        [JsonProperty]
        internal string key { get; set; }

        internal string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Parses with Newtonsoft defaults; a JSON null literal gives a null result.
        /// </summary>
        internal static authObj Deserialize(string jsonString)
        {
            return JsonConvert.DeserializeObject<authObj>(jsonString);
        }

    }


    
}
