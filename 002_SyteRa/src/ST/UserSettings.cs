namespace ST.Common.Lib
{
    /// <summary>
    /// The saved credentials, written to and read from UserSettings.json, the password protected
    /// for the current Windows user.
    /// </summary>
    public class UserSettings
    {
        public string UserName { get; set; }

        public string PassWord { get; set; }
    }
}
