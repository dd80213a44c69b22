/*
 * Registers a contact with a remote XML-RPC service on a background thread and reports the outcome
 * through an event. addUserToInfusioSoft starts the thread, AddUser builds and posts the request
 * and parses the reply, and subscribers to on_OnCompleteRegistration receive the extracted text,
 * or null when anything fails.
 */
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Xml;
using ST.Common.Models;

namespace SyteRa.AppData
{
    public class UserRegistration
    {
        /// <summary>
        /// Overwritten on every call, so it refers only to the most recently started thread.
        /// </summary>
        private Thread m_thread;
        public event OnCompleteRegistration on_OnCompleteRegistration;
        /// <summary>
        /// Handlers receive the reply's last non-empty param text, an empty string if no param had
        /// text, or null after any exception.
        /// </summary>
        public delegate void OnCompleteRegistration(string Id);
        public void addUserToInfusioSoft(string fname, string username, string email, string pass, string phone)
        {
            m_thread = new Thread(() =>
            {
                AddUser(fname, username, email, pass, phone);
            });
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        async public Task AddUser(string fname,string username,string email,string pass,string phonenumber) {

            string responseText = "", content = "";
            try
            {


                // User values pass through SecurityElement.Escape so characters like < or & cannot
                // break the XML markup; the API key is inserted unescaped.
                content = "<methodCall><methodName>ContactService.add</methodName><params><param><value><string>" + AppConstants.Apikey_infusionsoft + "</string></value></param><param><value><struct><member><name>FirstName</name><value><string>" + SecurityElement.Escape(fname) + "</string></value></member><member><name>Username</name><value><string>" + SecurityElement.Escape(username) + "</string></value></member><member><name>Email</name><value><string>" + SecurityElement.Escape(email) + "</string></value></member><member><name>Password</name><value><string>" + SecurityElement.Escape(pass) + "</string></value></member><member><name>Phone1</name><value><string>" + SecurityElement.Escape(phonenumber) + "</string></value></member></struct></value></param></params></methodCall>";
                using (var hc = new HttpClient())
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, "https://YOUR_APP_ID.infusionsoft.com:443/api/xmlrpc");

                    requestMessage.Content = new StringContent(content,
                                                               Encoding.UTF8,
                                                               "text/xml");
                    HttpResponseMessage response = await hc.SendAsync(requestMessage);
                    var data = await response.Content.ReadAsStringAsync();

                    string xmlstr = data;

                    var xmldocument = new XmlDocument();
                    // Clearing the resolver keeps LoadXml from fetching any external DTD or entity
                    // named in the response.
                    xmldocument.XmlResolver = null;
                    xmldocument.LoadXml(xmlstr);

                    XmlNodeList xmlnew = xmldocument.SelectNodes("//param");
                    foreach (XmlElement xmlit in xmlnew)
                    {
                        // Each non-empty param overwrites the previous one, so the last wins; a
                        // reply whose single param holds 123 yields "123".
                        if (!string.IsNullOrEmpty(xmlit.InnerText))
                            responseText = xmlit.InnerText;
                    }

                }
                // Blocks for 50 seconds before the event is raised.
                Thread.Sleep(50000);
            }
            catch 
            {
                responseText = null;
            }
            // Raised once, outside the try, so a handler's own exception is not reported as a failure too.
            on_OnCompleteRegistration?.Invoke(responseText);
        }
    }
}
