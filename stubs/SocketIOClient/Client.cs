// Stand-in for the older Socket.IO client class (SocketIOClient.Client) that the SpeechOne library
// was written against and that no registry serves. It holds only the members that SpeechOne calls
// and hands the Socket.IO work on to the served SocketIOClient package (its SocketIO class).
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SocketIOClient
{
    public class Client
    {
        private readonly SocketIO socket;

        public event EventHandler<ErrorEventArgs> Error;

        public Client(string url)
        {
            socket = new SocketIO(new Uri(url), new SocketIOOptions { Reconnection = false });
            socket.OnError += (sender, message) => RaiseError(message);
        }

        public bool IsConnected
        {
            get { return socket.Connected; }
        }

        /// <summary>
        /// Blocks until the connection is made and its "connect" handlers have run, or until it has
        /// failed; a failure is raised through Error.
        /// </summary>
        public void Connect()
        {
            var connected = new TaskCompletionSource<bool>();
            EventHandler handlersDone = (sender, e) => connected.TrySetResult(true);
            // Added after the "connect" handlers, so it runs once they have.
            socket.OnConnected += handlersDone;
            try
            {
                socket.ConnectAsync().GetAwaiter().GetResult();
                connected.Task.Wait();
            }
            catch (Exception e)
            {
                RaiseError(e.Message);
            }
            finally
            {
                socket.OnConnected -= handlersDone;
            }
        }

        public void Close()
        {
            socket.DisconnectAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// "connect" and "disconnect" are the connection's own events, "disconnect" only for a
        /// disconnection not made by Close(); any other name is an event sent by the server.
        /// </summary>
        public void On(string name, Action<Message> handler)
        {
            if (name == "connect")
            {
                socket.OnConnected += (sender, e) => handler(null);
            }
            else if (name == "disconnect")
            {
                socket.OnDisconnected += (sender, reason) =>
                {
                    if (reason != DisconnectReason.IOClientDisconnect)
                    {
                        handler(null);
                    }
                };
            }
            else
            {
                socket.On(name, context =>
                {
                    handler(new Message(context.RawText));
                    return Task.CompletedTask;
                });
            }
        }

        /// <summary>
        /// Sends the payload as Newtonsoft's JsonConvert writes it; a null payload sends no argument.
        /// </summary>
        public void Emit(string name, object payload)
        {
            object[] args = payload == null
                ? new object[0]
                : new object[] { System.Text.Json.JsonDocument.Parse(JsonConvert.SerializeObject(payload)).RootElement };
            socket.EmitAsync(name, args).GetAwaiter().GetResult();
        }

        private void RaiseError(string message)
        {
            Error?.Invoke(this, new ErrorEventArgs(message));
        }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class Message
    {
        public Message(string rawMessage)
        {
            RawMessage = rawMessage;
            Json = new JsonMessage(JArray.Parse(rawMessage));
        }

        /// <summary>
        /// The packet's raw text: the event name followed by its arguments, as a JSON array.
        /// </summary>
        public string RawMessage { get; private set; }

        public JsonMessage Json { get; private set; }
    }

    public class JsonMessage
    {
        private readonly string name;

        internal JsonMessage(JArray packet)
        {
            name = (string)packet[0];
            Args = packet.Skip(1).Select(arg => arg.Type == JTokenType.Null ? null : (object)arg).ToArray();
        }

        /// <summary>
        /// The event's arguments, each a JToken, a JSON null as null.
        /// </summary>
        public object[] Args { get; private set; }

        public string ToJsonString()
        {
            return new JObject(new JProperty("name", name), new JProperty("args", new JArray(Args))).ToString(Formatting.None);
        }
    }
}
