/*
 * Adds a group tag to a CRM contact or removes it through an XML-RPC POST. Both public methods
 * pass their method name to CallContactGroup. It builds the methodCall with the API key, the
 * contact id and the group id, posts it, and reads the boolean in the reply. The result is true
 * only when that boolean is 1. A failed request, a fault reply or any exception gives false.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using ST.Common.Models;

namespace ST.Common.Lib
{
    public static class CommonFunctionality
    {
        /// <summary>
        /// Tags the contact with the group; true when the CRM confirms it.
        /// </summary>
        public static Task<bool> addGroupId(string contactId, string groupId)
        {
            return CallContactGroup("ContactService.addToGroup", contactId, groupId);
        }

        /// <summary>
        /// Removes the group's tag from the contact; true when the CRM confirms it.
        /// </summary>
        public static Task<bool> removeGroupId(string contactId, string groupId)
        {
            return CallContactGroup("ContactService.removeFromGroup", contactId, groupId);
        }

        private static async Task<bool> CallContactGroup(string methodName, string contactId, string groupId)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                // The parameters go in the order key, contact id, group id, with each value
                // inserted as given. The two ids are sent as XML-RPC int values.
                stringBuilder.Append("<methodCall>" +
                    "<methodName>" + methodName + "</methodName>" +
                    "<params><param><value><string>" + AppConstants.Apikey_infusionsoft + "</string></value></param>" +
                    "<param><value><int>" + contactId + "</int></value></param>" +
                    "<param><value><int>" + groupId + "</int></value></param></params></methodCall>");

                // A new HttpClient is made for each call and disposed when the reply has been
                // read.
                using (var client = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "https://APP_ID.infusionsoft.com:443/api/xmlrpc");

                    request.Content = new StringContent(stringBuilder.ToString(), Encoding.UTF8, "text/xml");

                    // The status code is not checked. A body that is not XML makes LoadXml throw,
                    // which ends in the catch.
                    HttpResponseMessage response = await client.SendAsync(request);

                    string input = await response.Content.ReadAsStringAsync();
                    XmlDocument xd = new XmlDocument();
                    // With no resolver, any DTD or external entity in the reply is not fetched
                    // while loading.
                    xd.XmlResolver = null;
                    xd.LoadXml(input);
                    // A fault reply has no param; a success holds <boolean>1</boolean>.
                    XmlNode result = xd.SelectSingleNode("//param/value/boolean");
                    // Trim allows whitespace around the value. For example, a reply holding
                    // <boolean>1</boolean> gives true, while <boolean>0</boolean> gives false.
                    return result != null && result.InnerText.Trim() == "1";
                }
            }
            catch (Exception)
            {
                // Network, HTTP and XML failures all give false, just like a refusal, so a caller
                // cannot tell them apart.
                return false;
            }
        }
    }
}
