/*
 * Reads the IAF token from a user authentication reply. SetupFromResponse runs the shared parsing,
 * then, when content is ready, takes the token element's text into TokenRef and sets
 * TokenExpiration. LongDebugDescription reuses GetTokenIafRequest.ReplaceTag to mask the token in
 * the raw XML.
 */
using System;
using System.Linq;
using System.Text;
using eBay.Common.eBay.API.Models;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.UserAuthentication
{
    /// <summary>
    /// Response to GetTokenIafRequest, holding the IAF token.
    /// </summary>
    public class GetTokenIafResponse : EbayUserAuthenticationResponse
    {
        #region Properties

        public const string TokenString = "token";

        public string TokenRef
        {
            get;
            protected set;
        }

        public DateTime? TokenExpiration
        {
            get;
            protected set;
        }
        #endregion

        #region Debug
        public override string LongDebugDescription()
        {
            var sb = new StringBuilder();
            sb = sb.Append(this.ShortDebugDescription());

            if (xmlResponse != null)
            {
                string content = xmlResponse.ToString();
                // The token is masked only when content is ready, so an error reply is shown as
                // received.
                if (IsContentReady())
                {
                    // Hide the token
                    content = GetTokenIafRequest.ReplaceTag(content, "<token>", "</token>");
                }

                sb = sb.Append(content);
            }
            else
            {
                sb = sb.Append(base.LongDebugDescription());
            }

            return sb.ToString();
        }
        #endregion

        #region Processing

        internal override void SetupFromResponse()
        {
            // Setup common fields
            base.SetupFromResponse();

            if (IsContentReady())
            {
                // TokenString names the element read here, while the debug mask above matches a
                // literal <token> tag.
                this.TokenRef = contentNode.GetChildString(serviceNS, GetTokenIafResponse.TokenString);

                this.TokenExpiration = DateTime.Now;
            }
        }
        #endregion
    }
}
