namespace ST.Core.Services
{
    /// <summary>
    /// The app's chat session; FirstLogin stays true until something sets it.
    /// </summary>
    public class XmppSession
    {
        public static XmppSession Session { get; } = new XmppSession();

        public bool FirstLogin { get; set; } = true;
    }
}
