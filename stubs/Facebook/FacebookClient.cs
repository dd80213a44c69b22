// Stand-in for Facebook's .NET SDK (FacebookClient, FacebookOAuthResult), a sign-in service that no
// registry serves here. It holds only the members the sign-in window calls: the login dialog's URL,
// reading the OAuth callback URL, and GET requests to the Graph API.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;

namespace Facebook
{
    public class FacebookClient
    {
        /// <summary>
        /// The login dialog's URL, with the parameters' properties as its query.
        /// </summary>
        public Uri GetLoginUrl(object parameters)
        {
            return new Uri("https://www.facebook.com/dialog/oauth?" + ToQuery(parameters));
        }

        /// <summary>
        /// True when the URL's query holds a code or an error, which fill the result.
        /// </summary>
        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult result)
        {
            var query = HttpUtility.ParseQueryString(url.Query);
            result = null;
            if (query["code"] == null && query["error"] == null)
            {
                return false;
            }
            result = new FacebookOAuthResult
            {
                IsSuccess = query["code"] != null,
                Code = query["code"],
                ErrorDescription = query["error_description"] ?? query["error"]
            };
            return true;
        }

        /// <summary>
        /// Sends a GET to the Graph API with the parameters as its query; the JSON reply's members
        /// read by name.
        /// </summary>
        public object Get(string path, object parameters)
        {
            using (var client = new WebClient())
            {
                string json = client.DownloadString("https://graph.facebook.com" + path + "?" + ToQuery(parameters));
                return new JsonObject(new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json));
            }
        }

        private static string ToQuery(object parameters)
        {
            return string.Join("&", parameters.GetType().GetProperties()
                .Select(p => p.Name + "=" + Uri.EscapeDataString(Convert.ToString(p.GetValue(parameters, null)))));
        }

        private class JsonObject : DynamicObject
        {
            private readonly Dictionary<string, object> members;

            public JsonObject(Dictionary<string, object> members)
            {
                this.members = members;
            }

            /// <summary>
            /// A member the reply does not hold reads as null.
            /// </summary>
            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                members.TryGetValue(binder.Name, out result);
                return true;
            }
        }
    }

    public class FacebookOAuthResult
    {
        public bool IsSuccess { get; set; }

        public string Code { get; set; }

        public string ErrorDescription { get; set; }
    }
}
