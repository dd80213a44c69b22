/*
 * Runs the sign-in window. A user can type a user name and password, which are MD5-hashed and
 * checked against a REST user service on a worker thread. A user can also sign in through Facebook
 * or Google in an embedded browser, after which SignInUser looks up or registers the account with
 * the user service and a CRM XML-RPC endpoint. Worker threads report back through private login,
 * image-download and image-upload events, whose handlers re-raise themselves on the UI dispatcher
 * before touching controls. A remembered user name and DPAPI-protected password live in
 * UserSettings.json in the current directory, and the constructor loads it before AutoLogin fills
 * the form. Profile pictures are cached as a temp file named after the user and moved to and from
 * an Azure blob container, and a successful sign-in stores the identity in GlobalSettings, opens
 * MainWindow and closes this window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage;
using System.Web;
using System.Web.Script.Serialization;
using System.Net;
using Facebook;
using ST.Common.Models;
using ST.Common.Lib;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Security.Cryptography;
using ST.Core.Common;
using System.Net.Http;
using System.Windows.Threading;
using ST.Core.Services;
using System.Threading;
using System.Threading.Tasks;

namespace SyteRa
{
    /// <summary>
    /// Interaction logic for Authentication.xaml
    /// </summary>
    public partial class  Authentication : Window
    {
        /// <summary>
        /// Sent both in the authorization URL built by OnClick_GoogleLogin and in the token request
        /// made in GooglePlusBrowser_LoadCompleted.
        /// </summary>
        public static readonly string GoogleClientId = "YOUR_GOOGLE_CLIENT_ID";

        /// <summary>
        /// Only sent in the token exchange posted from code, never placed in the browser URL.
        /// </summary>
        public static readonly string GoogleClientSecret = "YOUR_GOOGLE_CLIENT_SECRET";

        /// <summary>
        /// The same value goes in the authorization URL and in the token request, because OAuth 2.0
        /// token endpoints reject a redirect_uri that differs from the one used to obtain the code.
        /// </summary>
        static string GoogleCallbackUrl = "urn:ietf:wg:oauth:2.0:oob";

        /// <summary>
        /// Raised by UploadBlob with "success" or "fail", on whatever thread ran the upload.
        /// </summary>
        delegate void OnImageuploadComplete(String status);

        private event OnImageuploadComplete On_ImageuploadComplete;

        /// <summary>
        /// Raised by DownloadBlob with "success" or "fail". It also reports "success" when the blob
        /// does not exist, so the handler checks for the file itself.
        /// </summary>
        delegate void OnImageDownloadComplete(String status);

        private event OnImageDownloadComplete On_ImageDownloadComplete;

        /// <summary>
        /// Raised by LoginDBCheck on its worker thread with "success" or "failed".
        /// </summary>
        private delegate void onLoginComplete(String status);
        private event onLoginComplete on_LoginComplete;

        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        BitmapImage bmp = null;

        /// <summary>
        /// Path of the profile picture: the temp file named after the user for downloads, or the
        /// file picked in UpdateProfilePicture for uploads. It is set on the UI thread and read by
        /// worker threads.
        /// </summary>
        public string ImageFilename = string.Empty;

        /// <summary>
        /// Holds the remembered user name and, after LoadCredentials, the unprotected password.
        /// LoginDBCheck falls back to these values when it is given empty ones.
        /// </summary>
        ST.Common.Lib.UserSettings uSettings = null;

        /// <summary>
        /// True when a cached picture for the remembered user was already in the temp folder at
        /// startup, which makes AutoLogin skip the blob download.
        /// </summary>
        bool bimage = false;

        private FacebookClient fb;

        /// <summary>
        /// Wires every event handler before LoadCredentials and AutoLogin run, because AutoLogin
        /// can start worker threads whose completion events must already have handlers.
        /// </summary>
        public Authentication()
        {
            InitializeComponent();
            uSettings = new ST.Common.Lib.UserSettings();
            this.SignINBtn.IsEnabled = true;
            this.pwdChkbox.IsEnabled = true;
            On_ImageuploadComplete += new OnImageuploadComplete(Authentication_On_ImageuploadComplete);
            On_ImageDownloadComplete += new OnImageDownloadComplete(Authentication_On_ImageDownloadComplete);
            on_LoginComplete += new onLoginComplete(Authentication_on_LoginComplete);
            facebookBrowser.Navigated += facebookBrowser_Navigated;
            facebookBrowser.MessageHook += webBrowser_MessageHook;
            GooglePlusBrowser.LoadCompleted += GooglePlusBrowser_LoadCompleted;
            // Loads the remembered settings so the temp picture path below can use the stored user
            // name. AutoLogin loads them a second time.
            LoadCredentials();
            if (uSettings != null)
            {
                string directory = System.IO.Path.GetTempPath();
                // The file has no extension. AutoLogin and Login build the same path, so all three
                // agree on where a user's cached picture is.
                ImageFilename = directory + "\\" + uSettings.UserName;
                if (System.IO.File.Exists(ImageFilename))
                {
                    bimage = true;
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    // OnLoad reads the whole file at EndInit and then releases it, so a later
                    // download can overwrite the same path.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriSource = new Uri(ImageFilename, UriKind.Absolute);
                    bmp.EndInit();
                    Usermage.Source = bmp;

                }
                // Runs only after the cached picture check, so bimage is already set when
                // AutoLogin decides whether to download.
                AutoLogin();
            }
        }

        /// <summary>
        /// Hooked into the Facebook browser's window messages. Only message 0x10 is acted on; every
        /// other message passes through with a zero result and handled left unchanged.
        /// </summary>
        IntPtr webBrowser_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x10:  //close the browser
                    facebookBrowser.Visibility = System.Windows.Visibility.Hidden;
                    SignINBtn.IsEnabled = true;
                    // Marking it handled stops further processing of the message. The browser is
                    // only hidden, so OnClick_FBLogin can show it again.
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Handles both outcomes of LoginDBCheck on the UI thread. When raised from the worker
        /// thread, it re-raises the same event through the dispatcher, which calls this handler
        /// again on the UI thread.
        /// </summary>
        private void Authentication_on_LoginComplete(String status)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(on_LoginComplete, status);
                return;
            }
            // Any status other than exactly "success" takes the failure branch.
            if (status == "success")
            {

                bool? result = pwdChkbox.IsChecked;
                if (result == true && result != null)
                {
                    // SaveCredentials stores the password protected with DPAPI, so the next launch
                    // can fill the form and auto-login.
                    SaveCredentials();
                    Usermage.Source = null;
                    GC.Collect();
                }
                else
                {
                    // When the remember box is unchecked, removing the settings file means the
                    // next launch finds nothing for AutoLogin to use.
                    string currentdirectory = System.IO.Directory.GetCurrentDirectory();
                    string credentialFile = currentdirectory + "\\UserSettings.json";
                    if (File.Exists(credentialFile))
                    {
                        File.Delete(credentialFile);
                    }
                }
                // GlobalSettings gets the typed password, not the MD5 hash that LoginDBCheck sent
                // to the service.
                GlobalSettings.UserId = this.IMTxtBox.Text;
                GlobalSettings.Password = this.PasswordTxtBox.Password;
                MainWindow objMain = new MainWindow();
                objMain.Show();
                this.Close();
            }
            else
            { SignINBtn.IsEnabled = true;
                // Restores the form so the user can retry. Login and AutoLogin disabled these
                // controls through DoEnableDisableControl.
                IMTxtBox.IsEnabled = true;
                gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                PasswordTxtBox.IsEnabled = true;
            }

        }

        /// <summary>
        /// Acts only when UserSettings.json exists and yields a non-empty user name and password.
        /// Otherwise the form stays as the constructor left it.
        /// </summary>
        private void AutoLogin()
        {
            try
            {
                string HashedPassword = String.Empty;
                string currentdirectory = System.IO.Directory.GetCurrentDirectory();
                string user = String.Empty;
                string password = String.Empty;
                string credentialFile = currentdirectory + "\\UserSettings.json";
                if (File.Exists(credentialFile))
                {
                    // Reloads the file although the constructor already did, so uSettings reflects
                    // the file as it is now.
                    LoadCredentials();
                    if (uSettings != null && !string.IsNullOrEmpty(uSettings.UserName) && !string.IsNullOrEmpty(uSettings.PassWord))
                    {
                        pwdChkbox.IsChecked = true;
                        IMTxtBox.Text = uSettings.UserName;
                        PasswordTxtBox.Password = uSettings.PassWord;
                        // GlobalSettings must be set before the thread below starts, because that
                        // thread passes GlobalSettings.UserId to DownloadBlob as the blob name.
                        GlobalSettings.UserId = uSettings.UserName;
                        GlobalSettings.Password = uSettings.PassWord;
                        gridtimer1.Visibility = System.Windows.Visibility.Visible;
                        string directory = System.IO.Path.GetTempPath();
                        ImageFilename = directory + "\\" + uSettings.UserName;
                        user = this.IMTxtBox.Text;
                        password = this.PasswordTxtBox.Password;
                        // A picture found at startup is shown as is. Otherwise the download runs
                        // on its own thread, and its completion handler re-enables the sign-in
                        // button and hides the spinner.
                        if (!bimage)
                        {
                            ThreadStart threadStart = () =>
                            {
                                DownloadBlob(ImageFilename, ST.Common.Lib.GlobalSettings.UserId, ST.Core.Common.Azure.containerName);
                            };
                            var thread = new Thread(threadStart);
                            thread.Start();

                            tcs = new TaskCompletionSource<bool>();
                            // Disables the whole form, then turns the two text boxes back on. Only
                            // the button and the remember box stay off until the download
                            // completes.
                            DoEnableDisableControl(false);

                            IMTxtBox.IsEnabled = true;
                            PasswordTxtBox.IsEnabled = true;

                        }
                        else
                        {
                            this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                            this.SignINBtn.Visibility = System.Windows.Visibility.Visible;
                        }
                        // The stored password is checked against the user service only when
                        // XmppSession reports a first login. Otherwise the filled form waits for
                        // the user to press sign in.
                        if (XmppSession.Session.FirstLogin)
                        {
                            using (MD5 md5Hash = MD5.Create())
                            {
                                // Uses the same hashing as Login, so LoginDBCheck receives the
                                // same kind of value whichever path starts it.
                                HashedPassword = GetMd5Hash(md5Hash, password);
                            }
                            ThreadStart xthreadStart = () =>
                            {
                                LoginDBCheck(user, HashedPassword);
                            };
                            var thread = new Thread(xthreadStart);
                            thread.Start();
                        }
                    }

                }
            }
            catch(Exception E)
            {
                // Rethrows, so an error here propagates out of the constructor that called
                // AutoLogin.
                throw;
            }
          
        }

        /// <summary>
        /// Fires for every page the Facebook browser loads. TryParseOAuthCallbackUrl returns false
        /// for pages that are not the OAuth callback, so only the final redirect reaches
        /// LoginSucceeded or LoginFailed.
        /// </summary>
        private void facebookBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            var fb = new FacebookClient();
            FacebookOAuthResult oauthResult;

            if (!fb.TryParseOAuthCallbackUrl(e.Uri, out oauthResult))
            {
                return;
            }
            if (oauthResult.IsSuccess)
            {
                LoginSucceeded(oauthResult);
            }
            else
            {
                LoginFailed(oauthResult);
            }
        }

        /// <summary>
        /// Declared async void, so its catch block is the only place errors from the Graph calls
        /// and SignInUser are handled.
        /// </summary>
        async public void LoginSucceeded(FacebookOAuthResult oauthResult)
        {
            try
            {
                facebookBrowser.Visibility = System.Windows.Visibility.Hidden;
                // Stays disabled while the social sign-in runs. The catch below and SignInUser's
                // failure branch turn it back on.
                SignINBtn.IsEnabled = false;
                // Exchanges the code from the callback for a token, then uses the token to read
                // the profile. Both are synchronous calls made on the UI thread.
                string accessToken = GetAccessToken(oauthResult);
                dynamic result = GetUser(accessToken);
                var firstname = string.Empty;
                var id = string.Empty;
                var lastname = string.Empty;
                var email = string.Empty;
                var gender = string.Empty;
                firstname = result.first_name;
                id = result.id;
                lastname = result.last_name;
                email = result.email;
                gender = result.gender;
                // Facebook's user id becomes the account password inside SignInUser.
                await SignInUser(id, firstname, lastname, email, gender);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Login failed. Try to create an account");
                SignINBtn.IsEnabled = true;
            }

        }

        /// <summary>
        /// Signs in a user that Facebook or Google has given, creating the account on first sign-in.
        /// </summary>
        async private Task SignInUser(string id, string firstname, string lastname, string email, string gender)
        {
            // Each delegate is assigned only inside its own branch below, so a call creates at
            // most one AddUser thread.
            ThreadStart threadStart = null;
            ThreadStart threadStarty = null;
            var username = string.Empty;
            // Generated up front but only used when a new account is registered through
            // AddUserToUnified.
            var unikey = RandomUnikeyGenerator();
            // An email already known to the user service signs in with the existing ujid and skips
            // every registration step.
            var fbExists = await IsUserEmailAlreadyExists($"http://userservice.example/REST/RequestHandler/IsEmailExist?key={ AppConstants.AppKey_NewDB }&email=" + HttpUtility.UrlEncode(email));
            if (fbExists)
            {
                var unifiedId = await FetchUserId($"http://userservice.example/REST/RequestHandler/FetchUjid?key=YOUR_LOOKUP_KEY&email=" + HttpUtility.UrlEncode(email));
                GlobalSettings.UserId = unifiedId;
                // The social id acts as the password for accounts created this way, matching what
                // AddUserToUnified registers.
                GlobalSettings.Password = id;
                var mainWindow = new MainWindow();
                mainWindow.Show();
                this.Close();
                return;
            }

            // Checks whether the first name is already taken as a ujid. If it is, the ujid becomes
            // the MD5 hex of the email, so a second user named "Sam" gets a 32-character hex name
            // instead.
            bool user = await IsUserDataAlreadyExists($"http://userservice.example/REST/RequestHandler/IsUserExist?key={ AppConstants.AppKey_NewDB }&ujid=" + firstname);
            if (user)
            {
                using (MD5 md5Hash = MD5.Create())
                {
                    username = GetMd5Hash(md5Hash, email);
                }

            }
            else
            {
                username = firstname;
            }

            // Returns the contact's Id as text, or an empty string when no contact matches or the
            // call fails.
            string infusionsoftExists = await IsEmailAlreadyExistsOnInfusionSoft(email);
            String sfId = infusionsoftExists;
            // A reply of "1234" gives 1234. The value is only used when sfId is non-empty, so the
            // 0 default never reaches DeleteInfusionRecord.
            var InfusionsoftContactId = string.IsNullOrEmpty(sfId) ? 0 : Convert.ToInt32(sfId);
            if (!string.IsNullOrEmpty(sfId))
            {
                // An existing CRM contact is deleted before a new one is added. If the delete
                // reply has no non-empty param, no contact is added at all.
                var itemdeleted = await DeleteInfusionRecord(InfusionsoftContactId);
                if (itemdeleted)
                {
                    // AddUser is async, so the thread only starts it and does not wait for its
                    // task. Registration below proceeds without waiting for the CRM contact.
                    ThreadStart threadStart1 = threadStart ?? (threadStart = () => { AddUser(firstname, username, email, id); });
                    var thread = new Thread(threadStart1);
                    thread.Start();

                }
            }
            else
            {
                ThreadStart threadStart1 = threadStarty ?? (threadStarty = () => { AddUser(firstname, username, email, id); });
                var thread = new Thread(threadStart1);
                thread.Start();

            }
            // The registration result decides the outcome: only a reply containing "success" opens
            // the main window.
            var isUserAddedToUnified = await AddUserToUnified(email, id, unikey, username, firstname, lastname, gender);
            if (isUserAddedToUnified)
            {
                // The newly chosen ujid becomes the user id, which may be the MD5 hex of the
                // email.
                GlobalSettings.UserId = username;
                GlobalSettings.Password = id;
                var mainWindow = new MainWindow();
                mainWindow.Show();
                this.Close();
            }
            else
            {
                SignINBtn.IsEnabled = true;
                MessageBox.Show("Login failed. Try to create an account");
            }
        }

        /// <summary>
        /// Posts an XML-RPC DataService.query that asks the CRM's Contact table for records whose
        /// email matches and returns only the Id field. The result is the Id text or an empty
        /// string.
        /// </summary>
        async private Task<String> IsUserAlreadyExistsOnInfusionSoft(String email)
        {
            try
            {
                var xmlResultAsString = "";
                var retQuery = "";

                // The email is XML-escaped so characters such as & or < in it cannot break the
                // request body.
                var xml = "<methodCall><methodName>DataService.query</methodName><params><param><value><string>" + AppConstants.Apikey_infusionsoft + "</string></value></param><param><value><string>Contact</string></value></param><param> <value><int>1</int></value> </param> <param> <value><int>0</int></value></param><param> <value><struct>  <member><name>email</name>   <value><string>" + System.Security.SecurityElement.Escape(email) + "</string></value> </member></struct></value></param><param><value><array> <data> <value><string>Id</string></value></data> </array></value></param></params></methodCall>";
                using (var client = new System.Net.Http.HttpClient())
                {
                    var request = new System.Net.Http.HttpRequestMessage(HttpMethod.Post, "https://crm.example:443/api/xmlrpc");
                    request.Content = new StringContent(xml.ToString(), Encoding.UTF8, "text/xml");
                    var response = await client.SendAsync(request);
                    xmlResultAsString = await response.Content.ReadAsStringAsync();
                    var xmlResult = xmlResultAsString.ToString();
                    var doc = new XmlDocument();
                    doc.LoadXml(xmlResult);
                    // //param matches every param element in the reply, and the loop keeps the
                    // inner text of the last non-empty one. An XML-RPC fault reply carries no
                    // params, so it leads to an empty result.
                    var nodes = doc.SelectNodes("//param");
                    foreach (XmlElement element in nodes)
                    {
                        if (!string.IsNullOrEmpty(element.InnerText))
                        {
                            retQuery = element.InnerText;
                        }
                    }
                }
                if (string.IsNullOrEmpty(retQuery))
                {
                    return "";

                }
                else
                {
                    // The inner text of a returned struct runs the member name and value together,
                    // as in "Id1234". Removing "Id" leaves "1234".
                    return retQuery.Replace("Id", "");
                }

            }
            catch (Exception ex)
            {
                // Network, HTTP and XML errors all read as no contact found.
                return "";
            }
        }

        /// <summary>
        /// Sends DataService.delete for the given contact Id. Returns true when the reply holds any
        /// param with non-empty text; an error gives false.
        /// </summary>
        async private Task<bool> DeleteInfusionRecord(int id)
        {
            try
            {
                var xmlResultAsString = "";
                var retQuery = "";

                var xml = "<methodCall><methodName>DataService.delete</methodName><params><param><value><string>" + AppConstants.Apikey_infusionsoft + "</string></value></param><param><value><string>Contact</string></value></param><param><value><int>" + id + "</int></value></param></params></methodCall>";
                using (var client = new System.Net.Http.HttpClient())
                {
                    var request = new System.Net.Http.HttpRequestMessage(HttpMethod.Post, "https://crm.example:443/api/xmlrpc");
                    request.Content = new StringContent(xml.ToString(), Encoding.UTF8, "text/xml");
                    var response = await client.SendAsync(request);
                    xmlResultAsString = await response.Content.ReadAsStringAsync();
                    var xmlResult = xmlResultAsString.ToString();
                    var doc = new XmlDocument();
                    doc.LoadXml(xmlResult);
                    var nodes = doc.SelectNodes("//param");
                    foreach (XmlElement element in nodes)
                    {
                        if (!string.IsNullOrEmpty(element.InnerText))
                        {
                            retQuery = element.InnerText;
                        }
                    }
                }
                if (string.IsNullOrEmpty(retQuery))
                {
                    return false;

                }
                else
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private void FbNewUserAccountCreation()
        {


        }

        /// <summary>
        /// Registers the account with the user service through one GET request. The password
        /// parameter receives the social id and ujid receives the chosen user name.
        /// </summary>
        async public Task<bool> AddUserToUnified(string email, string password, string unikey, string ujid, String firstname, string lastname, string gender)
        {
            try
            {
                var xmlResultAsString = "";
                var query = "http://userservice.example/REST/RequestHandler/GarreRexDesktop?key=YOUR_REGISTRATION_KEY&email=" + HttpUtility.UrlEncode(email) + "&password=" + password + "&unikey=" + unikey + "&ujid=" + ujid + "&firstname=" + firstname + "&lastname=" + lastname + "&gender=" + gender;
                using (var client = new System.Net.Http.HttpClient())
                {
                    HttpRequestMessage requestA = new HttpRequestMessage(HttpMethod.Get, new Uri(query));
                    HttpResponseMessage m_Response = await client.SendAsync(requestA);
                    xmlResultAsString = await m_Response.Content.ReadAsStringAsync();
                    var xmlResult = xmlResultAsString.ToString();
                    // Any reply containing "success" anywhere counts as registered. Every other
                    // reply, and any exception, gives false.
                    if (xmlResult.Contains("success"))
                    {
                        return true;
                    }
                    else
                    {

                        return false;
                    }
                }

            }
            catch (Exception ex)
            {

                return false;
            }


        }

        /// <summary>
        /// Builds a 32-character key from A–Z and 0–9 using a cryptographic random source.
        /// </summary>
        private string RandomUnikeyGenerator()
        {
            var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var data = new byte[32];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(data);
            }
            // Each random byte picks a character by its value modulo 36. For example, byte 200
            // gives 200 % 36 = 20, the letter U, and byte 27 gives the digit 1.
            var result = new string(
                data.Select(b => chars[b % chars.Length])
                    .ToArray());
            return result;
        }

        /// <summary>
        /// Posts ContactService.add to the CRM with first name, user name, email and password. The
        /// reply is parsed but nothing is returned from it, and errors are swallowed, so callers
        /// get no outcome.
        /// </summary>
        public async Task AddUser(String fname, String username, String email, String pass)
        {
            try
            {
                var xmlResultAsString = "";
                var xml = "<methodCall><methodName>ContactService.add</methodName><params><param><value><string>"
              + AppConstants.Apikey_infusionsoft + "</string></value></param><param>"
              + "<value><struct><member><name>FirstName</name><value><string>" + fname + "</string></value></member>"
              + "<member><name>Username</name><value><string>" + username + "</string></value></member>"
              + "<member><name>Email</name><value><string>" + System.Security.SecurityElement.Escape(email) + "</string></value></member>"
              + "<member><name>Password</name><value><string>" + pass + "</string></value></member></struct>"
              + "</value></param></params></methodCall>";
                using (var client = new System.Net.Http.HttpClient())
                {
                    var request = new System.Net.Http.HttpRequestMessage(HttpMethod.Post, "https://crm.example:443/api/xmlrpc");
                    request.Content = new StringContent(xml, Encoding.UTF8, "text/xml");
                    var response = await client.SendAsync(request);
                    xmlResultAsString = await response.Content.ReadAsStringAsync();
                    var xmlResult = xmlResultAsString.ToString();
                    var doc = new XmlDocument();
                    doc.LoadXml(xmlResult);
                    var nodes = doc.SelectNodes("//param");
                    foreach (XmlElement element in nodes)
                    {
                        if (!string.IsNullOrEmpty(element.InnerText))
                        {
                            var retQuery = element.InnerText;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Sends the same request and parsing as IsUserAlreadyExistsOnInfusionSoft. SignInUser
        /// calls this one to find an existing contact Id by email.
        /// </summary>
        async private Task<String> IsEmailAlreadyExistsOnInfusionSoft(String email)
        {
            try
            {
                var xmlResultAsString = "";
                var retQuery = "";

                var xml = "<methodCall><methodName>DataService.query</methodName><params><param><value><string>" + AppConstants.Apikey_infusionsoft + "</string></value></param><param><value><string>Contact</string></value></param><param> <value><int>1</int></value> </param> <param> <value><int>0</int></value></param><param> <value><struct>  <member><name>email</name>   <value><string>" + System.Security.SecurityElement.Escape(email) + "</string></value> </member></struct></value></param><param><value><array> <data> <value><string>Id</string></value></data> </array></value></param></params></methodCall>";
                using (var client = new System.Net.Http.HttpClient())
                {
                    var request = new System.Net.Http.HttpRequestMessage(HttpMethod.Post, "https://crm.example:443/api/xmlrpc");
                    request.Content = new StringContent(xml.ToString(), Encoding.UTF8, "text/xml");
                    var response = await client.SendAsync(request);
                    xmlResultAsString = await response.Content.ReadAsStringAsync();
                    var xmlResult = xmlResultAsString.ToString();
                    var doc = new XmlDocument();
                    doc.LoadXml(xmlResult);
                    var nodes = doc.SelectNodes("//param");
                    foreach (XmlElement element in nodes)
                    {
                        if (!string.IsNullOrEmpty(element.InnerText))
                        {
                            retQuery = element.InnerText;
                        }
                    }
                }
                if (string.IsNullOrEmpty(retQuery))
                {
                    return "";

                }
                else
                {
                    return retQuery.Replace("Id", "");
                }

            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public void addUserToInfusioSoft(String fname, String username, String email, String pass)
        {
        }

        /// <summary>
        /// Treats any reply longer than two characters as a match. An empty JSON array "[]" is
        /// exactly two characters and so reads as no match.
        /// </summary>
        async public Task<bool> IsUserEmailAlreadyExists(string uri)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, new Uri(uri));
                    var response = await client.SendAsync(request);
                    String xmlResultAsString = await response.Content.ReadAsStringAsync();
                    var retQuery = xmlResultAsString;

                    if (retQuery.Length > 2)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // An error reads as no existing email, so SignInUser goes on to register.
                return false;
            }
        }

        /// <summary>
        /// Expects a JSON array of objects and returns the ujid of the first, so [{"ujid":"sam42"}]
        /// gives "sam42". Short replies and errors give an empty string.
        /// </summary>
        async public Task<String> FetchUserId(string uri)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, new Uri(uri));
                    var response = await client.SendAsync(request);
                    String xmlResultAsString = await response.Content.ReadAsStringAsync();
                    var retQuery = xmlResultAsString;
                    if (retQuery.Length > 2)
                    {
                        var serializer = new JavaScriptSerializer();
                        dynamic item = serializer.Deserialize<object>(retQuery);
                        // item[0] is the first array element as a dictionary. A missing ujid key
                        // throws and is caught below.
                        var unifiedId = item[0]["ujid"];
                        return unifiedId;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Applies the same length test as IsUserEmailAlreadyExists, but an error counts as an
        /// existing user. That makes SignInUser use the MD5 of the email as the ujid.
        /// </summary>
        async public Task<bool> IsUserDataAlreadyExists(string uri)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, new Uri(uri));
                    var response = await client.SendAsync(request);
                    String xmlResultAsString = await response.Content.ReadAsStringAsync();
                    var retQuery = xmlResultAsString;

                    if (retQuery.Length > 2)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                return true;
            }
        }
        /// <summary>
        /// Shows the browser again so the user can retry, along with the provider's error text.
        /// </summary>
        public void LoginFailed(FacebookOAuthResult result)
        {
            facebookBrowser.Visibility = System.Windows.Visibility.Visible;
            MessageBox.Show(result.ErrorDescription);
        }

        /// <summary>
        /// Makes a synchronous Graph call for the signed-in user's profile. The fields list names
        /// what LoginSucceeded reads from the result.
        /// </summary>
        public static object GetUser(string token)
        {
            var fb = new FacebookClient();

            dynamic result = fb.Get("/me", new
            {
                fields = "first_name,last_name,email,picture,gender",
                access_token = token
            });
            return result;
        }

        /// <summary>
        /// Exchanges the authorization code for an access token. redirect_uri must equal the one in
        /// GetLoginUrl for the exchange to be accepted.
        /// </summary>
        public static string GetAccessToken(FacebookOAuthResult oauthResult)
        {
            var fb = new FacebookClient();
            dynamic result = fb.Get("/oauth/access_token", new
            {
                client_id = "YOUR_FACEBOOK_APP_ID",
                client_secret = "YOUR_FACEBOOK_APP_SECRET",
                redirect_uri = "https://www.facebook.com/connect/login_success.html",
                code = oauthResult.Code,
            });
            return result.access_token;
        }

        private void onClickBackbutton_click(object sender, RoutedEventArgs e)
        {
            // Steps back only when the embedded browser has history, so pressing back on the first
            // page does nothing.
            if (facebookBrowser.CanGoBack)
            {
                facebookBrowser.GoBack();
            }
        }

        /// <summary>
        /// Shows the embedded browser on the Facebook login page, and facebookBrowser_Navigated
        /// picks up the redirect that follows.
        /// </summary>
        private void OnClick_FBLogin(object sender, RoutedEventArgs e)
        {

            try
            {
                var url = GetLoginUrl();
                facebookBrowser.Visibility = System.Windows.Visibility.Visible;
                facebookBrowser.Navigate(url);
                SignINBtn.IsEnabled = false;
            }
            catch (Exception ex)
            {
                SignINBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// The code this request yields is read and exchanged in GooglePlusBrowser_LoadCompleted.
        /// </summary>
        private void OnClick_GoogleLogin(object sender, RoutedEventArgs e)
        {
            try
            {
                var url = "https://accounts.google.com/o/oauth2/auth?client_id=" + GoogleClientId + "&redirect_uri=" + GoogleCallbackUrl + "&response_type=code&scope=email%20profile";
                GooglePlusBrowser.Visibility = System.Windows.Visibility.Visible;
                GooglePlusBrowser.Navigate(url);
                SignINBtn.IsEnabled = false;
            }
            catch (Exception ex)
            {
                SignINBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Google's out-of-band callback shows the code in the page title, "Success code=...".
        /// </summary>
        async private void GooglePlusBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The document is read through dynamic COM access. With no document the title is
            // empty, and the handler returns.
            string title = GooglePlusBrowser.Document == null ? string.Empty : ((dynamic)GooglePlusBrowser.Document).title;
            if (!title.Contains("Success code="))
            {
                return;
            }
            try
            {
                GooglePlusBrowser.Visibility = System.Windows.Visibility.Hidden;
                // Everything after the first "code=" is taken as the code, so a title of "Success
                // code=XYZ" gives "XYZ".
                var code = title.Substring(title.IndexOf("code=") + "code=".Length);
                var serializer = new JavaScriptSerializer();
                Dictionary<string, object> result;
                using (var client = new HttpClient())
                {
                    // Performs the standard OAuth 2.0 authorization-code exchange. The
                    // redirect_uri must equal the one used in OnClick_GoogleLogin.
                    var response = await client.PostAsync("https://accounts.google.com/o/oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "code", code },
                        { "client_id", GoogleClientId },
                        { "client_secret", GoogleClientSecret },
                        { "redirect_uri", GoogleCallbackUrl },
                        { "grant_type", "authorization_code" }
                    }));
                    var token = serializer.Deserialize<Dictionary<string, object>>(await response.Content.ReadAsStringAsync());
                    // A token reply without access_token throws on the lookup and lands in the
                    // catch below.
                    result = serializer.Deserialize<Dictionary<string, object>>(await client.GetStringAsync("https://www.googleapis.com/oauth2/v1/userinfo?access_token=" + token["access_token"]));
                }
                // A field the reply leaves out, such as gender, reads as null.
                Func<string, string> field = name => result.ContainsKey(name) ? result[name] as string : null;
                // Google's account id becomes the password, as the Facebook id does in
                // LoginSucceeded.
                await SignInUser(field("id"), field("given_name"), field("family_name"), field("email"), field("gender"));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Login failed. Try to create an account");
                SignINBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// response_type code makes Facebook redirect with a code that GetAccessToken exchanges,
        /// and the redirect_uri here must match the one there.
        /// </summary>
        public static string GetLoginUrl()
        {
            var fb = new FacebookClient();
            var loginUri = fb.GetLoginUrl(new
            {
                client_id = "YOUR_FACEBOOK_APP_ID",
                redirect_uri = "https://www.facebook.com/connect/login_success.html",
                response_type = "code",
                display = "popup",
                scope = "email,publish_stream"
            });

            return loginUri.ToString();
        }

        /// <summary>
        /// Reads UserSettings.json from the current working directory and unprotects the stored
        /// password with DPAPI. Any failure is swallowed, leaving uSettings as it was last
        /// assigned.
        /// </summary>
        private void LoadCredentials()
        {
            try
            {
                string currentdirectory = System.IO.Directory.GetCurrentDirectory();
                string credentialFile = currentdirectory + "\\UserSettings.json";
                var serializer = new JavaScriptSerializer();
                var jsonstring = string.Empty;
                if (File.Exists(credentialFile))
                {
                    jsonstring = File.ReadAllText(credentialFile);
                }
                if (jsonstring != null)
                {
                    uSettings = serializer.Deserialize<ST.Common.Lib.UserSettings>(jsonstring);
                    // DataProtectionScope.CurrentUser means only the Windows account that ran
                    // SaveCredentials can unprotect the value.
                    uSettings.PassWord = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(uSettings.PassWord), null, DataProtectionScope.CurrentUser));
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Writes the typed user name and the DPAPI-protected password to UserSettings.json,
        /// replacing any earlier file. It does nothing unless the remember box is checked.
        /// </summary>
        private void SaveCredentials()
        {
            try
            {
                if (pwdChkbox.IsChecked != true)
                {
                    return;
                }
                ST.Common.Lib.UserSettings xSetting = new ST.Common.Lib.UserSettings();
                xSetting.UserName = this.IMTxtBox.Text;
                // Stores the password as base64 of the protected bytes, the form LoadCredentials
                // expects to decode.
                xSetting.PassWord = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(this.PasswordTxtBox.Password), null, DataProtectionScope.CurrentUser));
                string currentdirectory = System.IO.Directory.GetCurrentDirectory();
                string credentialFile = currentdirectory + "\\UserSettings.json";
                if (File.Exists(credentialFile))
                {
                    File.Delete(credentialFile);
                }
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                if (xSetting != null)
                {
                    var jsonString = javaScriptSerializer.Serialize(xSetting);
                    File.WriteAllText(credentialFile, jsonString);
                }
                string directory = System.IO.Path.GetTempPath();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Opens the forgot-password window and closes this one, then saves credentials under the
        /// same remember-box rule as a normal sign-in.
        /// </summary>
        private void On_ClickForget_Password(object sender, RoutedEventArgs e)
        {
            try
            {
                ForgotPassword windows = new ForgotPassword();
                windows.Show();
                this.Close();
                SaveCredentials();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Runs after DownloadBlob on the UI thread, re-raising itself through the dispatcher when
        /// called from the worker. Unless an exception occurs, each outcome ends with the sign-in
        /// button enabled and the spinner hidden.
        /// </summary>
        void Authentication_On_ImageDownloadComplete(String status)
        {
            try
            {
                if (!this.CheckAccess())
                {
                    this.Dispatcher.Invoke(On_ImageDownloadComplete, status);
                    return;
                }
                if (status == "success")
                {
                    // DownloadBlob reports success even when no blob exists, so this file check
                    // decides whether there is a picture to show.
                    if (System.IO.File.Exists(ImageFilename))
                    {
                       
                        BitmapImage myBudy = new BitmapImage();
                        myBudy.BeginInit();
                        myBudy.CacheOption = BitmapCacheOption.OnLoad;
                        myBudy.UriSource = new Uri(ImageFilename, UriKind.Absolute);
                        myBudy.EndInit();
                        Usermage.Source = myBudy;
                        SignINBtn.IsEnabled = true;
                        this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                        GC.Collect();
                        this.pwdChkbox.IsEnabled = true;
                    }
                    else
                    {
                        SignINBtn.IsEnabled = true;
                        this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                        this.pwdChkbox.IsEnabled = true;
                    }
                }
                else
                {
                    SignINBtn.IsEnabled = true;
                    this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                    this.pwdChkbox.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Handles UploadBlob's result on the UI thread. On success it shows the uploaded file and
        /// turns back on the buttons that btn_Profile_Click disabled; the failure branch only hides
        /// the spinner.
        /// </summary>
        void Authentication_On_ImageuploadComplete(String status)
        {
            try
            {
                if (!this.CheckAccess())
                {
                    this.Dispatcher.Invoke(On_ImageuploadComplete, status);
                    return;
                }
                if (status == "success")
                {
                    // ImageFilename here is the path picked in UpdateProfilePicture.
                    BitmapImage myBudy = new BitmapImage(new Uri(ImageFilename));
                    Usermage.Source = myBudy;
                    SignINBtn.IsEnabled = true;
                    this.btnCreateAcc.IsEnabled = true;
                    this.btnForgetPassword.IsEnabled = true;
                    this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                { this.gridtimer1.Visibility = System.Windows.Visibility.Hidden; }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// An async void click handler whose catch keeps errors from Login from escaping.
        /// </summary>
        private async void OnClick_SignIn(object sender, RoutedEventArgs e)
        {
            try
            {
                this.gridtimer1.Visibility = System.Windows.Visibility.Visible;
                await Login();
            }
            catch (Exception ex)
            {
            }
            return;
        }

        /// <summary>
        /// Validates the form, then starts two worker threads, one to download the user's picture
        /// and one to check the password. Neither is awaited; their events finish the job.
        /// </summary>
        async private Task Login()
        {
            try
            {
                string HashedPassword = String.Empty;
                string user = this.IMTxtBox.Text;
                if (string.IsNullOrEmpty(this.IMTxtBox.Text))
                {
                    System.Windows.MessageBox.Show("User Name cannot be emty! Try again");
                    this.IMTxtBox.Focus();
                    this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }

                if (string.IsNullOrEmpty(this.PasswordTxtBox.Password))
                {
                    System.Windows.MessageBox.Show("Password cannot be emty! Try again");
                    this.PasswordTxtBox.Focus();
                    this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }

                this.gridtimer1.Visibility = System.Windows.Visibility.Visible;
                // Download profile picture from Blob Storage
                this.ImageFilename = System.IO.Path.GetTempPath() + "\\" + user;
                // The lambda captures user, so the blob name is the name read from the box when
                // Login ran.
                ThreadStart threadStart = () =>
                {
                    DownloadBlob(ImageFilename, user, ST.Core.Common.Azure.containerName);
                };
                var thread = new Thread(threadStart);
                thread.Start();

                tcs = new TaskCompletionSource<bool>();
                DoEnableDisableControl(false);
                String password = this.PasswordTxtBox.Password;
                using (MD5 md5Hash = MD5.Create())
                {
                    // The user service receives the lowercase hex MD5 of the password, never the
                    // typed text.
                    HashedPassword = GetMd5Hash(md5Hash, password);
                }

                ThreadStart xthreadStart = () =>
                {
                    LoginDBCheck(user, HashedPassword);
                };
                var thread1 = new Thread(xthreadStart);
                thread1.Start();


            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Uploads the file at ImageFilename, not the fileName argument, to a blob named fileName
        /// in the images container. It then raises the upload event on the calling thread.
        /// </summary>
        public bool UploadBlob(string fileName)
        {
            try
            {
                //Upload
                string containerName = "images";
                string file_Path = this.ImageFilename;

                CloudStorageAccount storageAccount = CloudStorageAccount.Parse(
                        "DefaultEndpointsProtocol=https;AccountName=YOUR_STORAGE_ACCOUNT;AccountKey=YOUR_STORAGE_KEY"
                        );
                CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();
                var containerReference = blobClient.GetContainerReference(containerName);
                var blob = containerReference.GetBlockBlobReference(fileName);
                using (var fileStream = System.IO.File.OpenRead(file_Path))
                {
                    blob.UploadFromStream(fileStream);
                }
                On_ImageuploadComplete("success");
                return true;
            }
            catch (Exception ex)
            {
                On_ImageuploadComplete("fail");
                return false;
            }
        }
        /// <summary>
        /// Downloads a blob to a local path only if the blob exists. The download event is raised
        /// on the calling thread, with "success" even when nothing was downloaded.
        /// </summary>
        public bool DownloadBlob(string file_Path, string filename, string containerName)
        {
            try
            {
                CloudStorageAccount storageAccount = CloudStorageAccount.Parse(
                         "DefaultEndpointsProtocol=https;AccountName=YOUR_STORAGE_ACCOUNT;AccountKey=YOUR_STORAGE_KEY"
                        );

                var client = storageAccount.CreateCloudBlobClient();
                var container = client.GetContainerReference(containerName);
                var blockBlob = container.GetBlockBlobReference(filename);
                var result = container.GetBlockBlobReference(filename).Exists();
                if (result)
                {
                    // File.Create overwrites any earlier picture stored under the same name.
                    using (Stream file = System.IO.File.Create(file_Path))
                    {
                        blockBlob.DownloadToStream(file);
                        file.Close();
                        file.Dispose();
                    }                    
                }
                On_ImageDownloadComplete("success");
                return true;
            }
            catch (Exception ex)
            {
                On_ImageDownloadComplete("fail");
                return false;
            }
        }
        /// <summary>
        /// Runs on a worker thread and waits on the HTTP call. Empty arguments fall back to the
        /// remembered settings.
        /// </summary>
        private void LoginDBCheck(String user, string passwd)
        {
            try
            {
                var userid = user;
                var password = passwd;
                if (string.IsNullOrEmpty(userid))
                {
                    userid = this.uSettings.UserName;
                }

                if (string.IsNullOrEmpty(password))
                {
                    password = this.uSettings.PassWord ;
                }
                // Both values are URL-encoded. The password here is the MD5 hex computed by the
                // caller.
                var uri = "https://userservice.example/REST/RequestHandler/CheckUserExist?key=YOUR_LOOKUP_KEY&ujid=" + HttpUtility.UrlEncode(userid) + "&password=" + HttpUtility.UrlEncode(password);
                var webRequest = WebRequest.Create(uri) as HttpWebRequest;
                // HttpWebRequest.GetResponse throws on error status codes, which lands in the
                // catch and reports failure.
                var webResponse = webRequest.GetResponse();
                var strmRdr = new System.IO.StreamReader(webResponse.GetResponseStream());
                var sResult = strmRdr.ReadToEnd();
                webResponse.Close();
                // Any reply text containing the digit 0 counts as a failed login, and every other
                // reply counts as success.
                if (sResult.Contains("0"))
                {
                    MessageBox.Show("Login Failed! Try again");
                    on_LoginComplete("failed");
                    return;
                }
                on_LoginComplete("success");
            }
            catch (Exception ex)
            {
                // Network and server errors also report failure, which re-enables the form.
                on_LoginComplete("failed");
            }
        }

        /// <summary>
        /// Each of the 16 MD5 bytes becomes two lowercase hex digits, so the result is always 32
        /// characters; for example, byte 0x0A gives "0a".
        /// </summary>
        private static String GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Toggles the four controls that drive a password sign-in. The create-account and
        /// forgot-password buttons are not affected.
        /// </summary>
        void DoEnableDisableControl(bool val)
        {
            IMTxtBox.IsEnabled = val;
            PasswordTxtBox.IsEnabled = val;
            SignINBtn.IsEnabled = val;
            pwdChkbox.IsEnabled = val;
        }

        /// <summary>
        /// Clears the picture before closing, then saves credentials under the remember-box rule.
        /// </summary>
        private void OnClick_CreateNew_Account(object sender, RoutedEventArgs e)
        {
            try
            {
                Registration windows = new Registration();
                Usermage.Source = null;
                windows.Show();
                this.Close();
                SaveCredentials();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The user name is required because it names the blob the picture is uploaded to.
        /// </summary>
        async void btn_Profile_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(IMTxtBox.Text))
            {
                MessageBox.Show("User Name cannot be emty! Try again");
                this.IMTxtBox.Focus();
                return;
            }
            else
            {
                this.gridtimer1.Visibility = System.Windows.Visibility.Visible;
                string user = this.IMTxtBox.Text;
                this.SignINBtn.IsEnabled = false;
                this.btnCreateAcc.IsEnabled = false;
                this.btnForgetPassword.IsEnabled = false;
                Thread thread = new Thread(() => { UpdateProfilePicture(true, user); });
                // The file dialog is shown from this new thread, which needs a single-threaded
                // apartment to host it.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        /// <summary>
        /// With download true, it lets the user pick an image and uploads it under the user name.
        /// With false, it calls ST.Core.Common.Azure.DownloadBlob for the typed name.
        /// </summary>
        private void UpdateProfilePicture(bool download, string user)
        {

            try
            {
                if (download)
                {

                    Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                    dlg.DefaultExt = "*.jpg";
                    dlg.Filter = "All Image Files |*.jpg;*.gif;*.bmp;*.jpeg;*.png|JPG Files |*.jpg|GIF Files |*.gif|JPEG Files |*.jpeg|PNG Files|*.png|BMP Files|*.bmp";

                    bool? result = dlg.ShowDialog();
                    if (result == true)
                    {
                        // The picked path replaces ImageFilename, so later reads use the user's
                        // chosen file rather than the temp copy.
                        ImageFilename = dlg.FileName;
                    }
                    else
                    {
                        // Cancelling leaves ImageFilename empty, which takes the branch below that
                        // restores the buttons.
                        ImageFilename = string.Empty;
                    }
                }
                else
                {
                    string directory = System.IO.Path.GetTempPath();
                    ImageFilename = directory + "\\" + this.IMTxtBox.Text;
                    ST.Core.Common.Azure.DownloadBlob(ImageFilename, this.IMTxtBox.Text, ST.Core.Common.Azure.containerName);
                }

                if (!string.IsNullOrEmpty(ImageFilename))
                {
                    if (download)
                    {
                        // The upload runs on yet another thread, and its completion event restores
                        // the buttons.
                        ThreadStart threadStart = () =>
                        {
                            UploadBlob(user);
                        };
                        var thread = new Thread(threadStart);
                        thread.Start();


                    }

                }
                else
                {
                    // This method runs on a worker thread, so control changes go through the
                    // application dispatcher.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        this.SignINBtn.IsEnabled = true;
                        this.btnCreateAcc.IsEnabled = true;
                        this.btnForgetPassword.IsEnabled = true;
                        this.gridtimer1.Visibility = System.Windows.Visibility.Hidden;
                    }));
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
