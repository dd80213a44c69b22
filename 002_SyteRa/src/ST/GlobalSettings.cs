namespace ST.Common.Lib
{
    /// <summary>
    /// The signed-in user, set by the sign-in window.
    /// </summary>
    public static class GlobalSettings
    {
        public static string UserId { get; set; }

        public static string Password { get; set; }
    }
}
