/*
 * Builds the SOAP authenticate request that exchanges a user name and password for a short IAF
 * token, and keeps those credentials out of debug output. The constructor sets the operation name,
 * marks that no IAF token is needed but developer and certificate names are, and names
 * GetTokenIafResponse as the reply type. It then calls InitWithUserName to fill the body.
 * LongDebugDescription masks the userId and password elements through ReplaceTag, which
 * GetTokenIafResponse also uses to mask the token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using eBay.Common.eBay.API.Services.Base;

namespace eBay.Common.eBay.API.Services.UserAuthentication
{
    /// <summary>
    /// Requests a short IAF token for a user, signing in with user name and password.
    /// </summary>
    public class GetTokenIafRequest : EbayUserAuthenticationRequest
    {
        #region Properties

        /// <summary>
        /// Specifies the eBay user ID of the requesting user.
        /// </summary>
        public string UserId
        {
            get;
            set;
        }

        #endregion

        #region Init

        /// <param name="userId"></param>
        /// <param name="password"></param>
        public GetTokenIafRequest(string userId, string password)
        {
            this.soaOperationName = "authenticate";
            this.requiresIAFTokenRef = false;
            this.requiresDevAndCertName = true;
            this.ResponseClass = typeof(GetTokenIafResponse);

            this.UserId = userId;
            InitWithUserName(userId, password);
        }

        /// <summary>
        /// Produces authenticateRequest, containing credentials (userId, password, type PASSWORD,
        /// domain EBAYUSER) and options (tokenType SHORT), all in the service namespace.
        /// BuildSoapEnvelope is called first, and _soapBodyNode receives the finished element only
        /// at the end.
        /// </summary>
        protected void InitWithUserName(string userId, string password)
        {
            // Build the envelope for UserAuthentication service
            this.BuildSoapEnvelope();

            // Every element below is created in this one namespace, so the credentials and options
            // sit in the same namespace as authenticateRequest.
            string nameSpace = this._serviceNS.ToString();

            // Body
            var authenticateRequestNode = new XElement(XName.Get("authenticateRequest", nameSpace));

            // Credentials
            var credentialsNode = new XElement(XName.Get("credentials", nameSpace));
            authenticateRequestNode.Add(credentialsNode);

            // UserId
            var fieldNode = new XElement(XName.Get("userId", nameSpace), userId);
            credentialsNode.Add(fieldNode);

            // Password
            fieldNode = new XElement(XName.Get("password", nameSpace), password);
            credentialsNode.Add(fieldNode);

            // Type
            fieldNode = new XElement(XName.Get("type", nameSpace), "PASSWORD");
            credentialsNode.Add(fieldNode);

            // Domain
            fieldNode = new XElement(XName.Get("domain", nameSpace), "EBAYUSER");
            credentialsNode.Add(fieldNode);

            // Options
            var optionsNode = new XElement(XName.Get("options", nameSpace));
            authenticateRequestNode.Add(optionsNode);

            var tokenTypeNode = new XElement(XName.Get("tokenType", nameSpace), "SHORT");
            optionsNode.Add(tokenTypeNode);

            this._soapBodyNode.Add(authenticateRequestNode);
        }

        public override string LongDebugDescription()
        {
            var sb = new StringBuilder();
            sb.Append(this.ShortDebugDescription());

            // When no XML body exists, the base description is used instead, so nothing is masked
            // in that branch.
            if (_xmlBody != null)
            {
                string content = _xmlBody.ToString();

                // Hide the userid and password
                content = ReplaceTag(content, "<ser:userId>", "</ser:userId>");
                content = ReplaceTag(content, "<ser:password>", "</ser:password>");
                sb = sb.Append(content);
            }
            else
            {
                sb = sb.Append(base.LongDebugDescription());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces the text between the first beginTag and the following endTag with seven
        /// asterisks, keeping both tags. If xml is null or empty, or a tag is not found, xml is
        /// returned unchanged. Example: "&lt;ser:password&gt;" (14 chars) at index 10 with value
        /// "abc" puts the 15-char endTag at 27. Then 27 - 10 + 15 = 32 characters are removed, and
        /// "&lt;ser:password&gt;*******&lt;/ser:password&gt;" is inserted at index 10.
        /// </summary>
        public static string ReplaceTag(string xml, string beginTag, string endTag)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                int startPos = xml.IndexOf(beginTag);
                if (startPos > 0)
                {
                    // The end tag is searched from startPos + 1, so only a closing tag after the
                    // opening one counts.
                    int endPos = xml.IndexOf(endTag, startPos + 1);
                    if (endPos > 0)
                    {
                        xml = xml.Remove(startPos, endPos - startPos + endTag.Length);
                        string content = string.Format("{0}*******{1}", beginTag, endTag);
                        xml = xml.Insert(startPos, content);
                    }
                }
            }
            return xml;
        }
        #endregion
    }
}
