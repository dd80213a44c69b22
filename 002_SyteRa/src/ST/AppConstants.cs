namespace ST.Common.Models
{
    /// <summary>
    /// Keys of the services the app signs in and registers with.
    /// </summary>
    public static class AppConstants
    {
        public static readonly string Apikey_infusionsoft = "YOUR_INFUSIONSOFT_API_KEY";

        public static readonly string AppKey_NewDB = "YOUR_NEWDB_APP_KEY";
    }
}
