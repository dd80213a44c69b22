/*
 * Runs the password-recovery window, which looks up a contact by email over an XML-RPC query, then
 * removes and re-adds group "1006" for that contact, and returns the user to the Authentication
 * window. CheckEmail builds the request and flattens the reply into an "id$groups" string, which
 * btn_sendmypass_Click splits to get contactId and the group list. The shared iIndex counter
 * controls whether closing this window opens Authentication, so the back and send paths raise it
 * before calling Close.
 */
using ST.Common.Models;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ST.Common.Lib;
using System.Text.RegularExpressions;
using ST.Core.Common;
using System.ComponentModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Linq;

namespace SyteRa
{
    /// <summary>
    /// password retrive
    /// </summary>
    public partial class ForgotPassword : Window
    {
        /// <summary>
        /// Static, so the last contact id found stays visible to other code after this window
        /// closes.
        /// </summary>
        public static string contactId { get; set; }
        /// <summary>
        /// Counts how many times a path has begun leaving the window; On_CloseButton_Click opens
        /// Authentication only when its own increment brings this to 1.
        /// </summary>
        private int iIndex;
        /// <summary>
        /// forgot password
        /// </summary>
        public ForgotPassword()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// back button method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void On_BackButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Raising the counter to 1 here means the close handler that follows sees 2 and
                // does not open a second Authentication window.
                iIndex += 1;
                string pathString = Path.GetTempPath();
                string strCurrentUserFile =  Path.GetTempPath() + "\\" + GlobalSettings.UserId;
                Authentication auStartUp = new Authentication();
                auStartUp.Show();
                this.Close();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// close button method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void On_CloseButton_Click(object sender, CancelEventArgs e)
        {
            // Closing directly gives 1 and shows Authentication; after the back or send path has
            // already raised the counter to 1, this gives 2 and nothing opens.
            iIndex += 1;
            if (iIndex == 1)
            {
                Authentication auStartUp = new Authentication();
                auStartUp.Show();
            }
        }
        /// <summary>
        /// submit button method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_sendmypass_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsValidEmail(txtbox_email.Text))
                {
                    string data = await CheckEmail(txtbox_email.Text);
                    
                    // CheckEmail returns "$" when neither Id nor Groups was found, so a bare "$"
                    // means the email matched no contact.
                    if (!string.IsNullOrEmpty(data) && !data.Equals("$"))
                    {
                        // For example "42$5,1006" splits into contactId "42" and groups
                        // ["5","1006"]; Last() still works when the group part is empty, giving a
                        // single empty entry.
                        string[] hedata = data.Split('$');
                        string[] group = hedata.Last().Split(',');
                        contactId= hedata.First();                        
                        // If the contact already has the group, it is removed first so that the
                        // add below applies it again; a failed removal stops before the add.
                        if (group.Contains("1006"))
                        {
                            bool hasRemoved = await CommonFunctionality.removeGroupId(contactId, "1006");

                            if (!hasRemoved)
                            {
                                System.Windows.MessageBox.Show("Mail could not be sent, Try again");
                                return;
                            }
                        }

                        bool hasAdded = await CommonFunctionality.addGroupId(contactId, "1006");

                        if (!hasAdded)
                        {
                            System.Windows.MessageBox.Show("Mail could not be sent, Try again");
                            return;
                        }

                        // Raised before Close so the close handler does not open a second
                        // Authentication window.
                        iIndex += 1;
                        System.Windows.MessageBox.Show("Mail has been sent, please check, Ok");
                        var authentication = new Authentication();
                        authentication.Show();
                        this.Close();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Invalid Email, please enter correct Email, Ok");
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Invalid Email, please enter correct Email, Ok");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Mail could not be sent, Try again");
            }
        }

        /// <summary>
        /// validate email method
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        private bool IsValidEmail(string emailAddress)
        {
            return Regex.IsMatch(emailAddress,
                    @"^([0-9a-zA-Z]([-\.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$");
        }
        /// <summary>
        /// get contact id and grouo id method
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        private async Task<string> CheckEmail(string emailAddress)
        {
            // Returns "id$groups" built from the reply, for example "42$5,1006", or "$" when
            // neither member is present; errors from the request or the XML parse reach the
            // caller's catch.
            string result;
            try
            {
                string id = "";
                string groups = "";

                StringBuilder stringBuilder = new StringBuilder();
                // Asks for at most 1 Contact record from page 0 whose Email equals the given
                // address, returning only the Id and Groups fields.
                stringBuilder.Append("<methodCall>" +
                    "<methodName>DataService.query</methodName>" +
                    "<params><param><value><string>" + AppConstants.Apikey_infusionsoft + "</string></value></param><param><value>" +
                    "<string>Contact</string></value></param>" +
                    "<param> <value><int>1</int></value> </param> " +
                    "<param> <value><int>0</int></value></param>" +
                    "<param> <value><struct>  " +
                    "<member><name>Email</name>   <value><string>" + emailAddress +
                    "</string></value> </member></struct></value></param>" +
                    "<param><value><array> <data> <value><string>Id</string></value> <value><string>Groups</string></value></data> </array></value></param></params></methodCall>");

                using (var client = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "https://APP_ID.infusionsoft.com:443/api/xmlrpc");

                    request.Content = new StringContent(stringBuilder.ToString(), Encoding.UTF8, "text/xml");

                    HttpResponseMessage response = await client.SendAsync(request);

                    string input = await response.Content.ReadAsStringAsync();
                    XmlDocument xd = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external entities or DTDs named in
                    // the reply.
                    xd.XmlResolver = null;
                    xd.LoadXml(input);
                    XmlNodeList xmlnode = xd.SelectNodes("//member");
                    foreach (XmlElement element in xmlnode)
                    {
                        // A member's InnerText joins its name with its value text, so the field
                        // name is stripped out and what is left is the value.
                        if (!string.IsNullOrEmpty(element.InnerText))
                        {
                            if (element.InnerText.Contains("Id"))
                            {
                                id = element.InnerText.Replace("Id", "").Trim();
                            }
                            // Checked separately, not as else, so if both names appear in one
                            // member's text, both id and groups are set from it.
                            if (element.InnerText.Contains("Groups"))
                            {
                                groups = element.InnerText.Replace("Groups", "").Trim();
                            }
                        }
                    }
                }
                result = id + "$" + groups;
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
    }
}
