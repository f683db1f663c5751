using System;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Base
{
	/// <summary>
	/// Base for XML requests whose body is a root element named after the request, in the service
	/// namespace.
	/// </summary>
	public abstract class EbayRequest : XmlApiRequest
    {
		protected string _requestName = null;
		protected string verb = null;

		public EbayRequest(String requestName, XNamespace serviceNamespace) 
			: base(serviceNamespace) {
			_hasBeenBuilt = false;
			_requestName = requestName;
		}

		public String CorrelationMessageID { get; set; }

		internal override void BuildRequest() {
			// The root node must exist before the body is built, so MessageID is added inside it.
			_rootNode = new XElement(_serviceNS + _requestName);
			BuildXmlBodyAsXmlDocument();

			// MessageID is sent only when a correlation id is set. The service echoes it back, so
			// replies can be matched to requests.
			if (String.IsNullOrEmpty(CorrelationMessageID) == false) {
				AddNodeToXmlBodyRootNode("MessageID", CorrelationMessageID);
			}
		}

		/// <summary>
		/// Outputs the basic debug information which is indented and easier to read in the debugger versus normal console output.
		/// Basically before you dump the actual serialized content you want to give the user some context on what the request is.
		/// 
		/// Provide implementations to override meta-data information for subclasses so they can add specifics to the output if they want.
		/// </summary>
		public override String ShortDebugDescription() {
			if (String.IsNullOrEmpty(CorrelationMessageID) == false) {
				return String.Format("{0} {1}", base.ShortDebugDescription(), CorrelationMessageID);
			}
			return base.ShortDebugDescription();
		}

		/// <summary>
		/// Outputs the basic debug information which is indented and easier to read in the debugger versus normal console output.
		/// Basically before you dump the actual serialized content you want to give the user some context on what the request is.
		/// 
		/// Provide implementations to override meta-data information for subclasses so they can add specifics to the output if they want.
		/// </summary>
		public override String LongDebugDescription() {
			if (String.IsNullOrEmpty(CorrelationMessageID) == false) {
				return String.Format("{0} {1}", base.LongDebugDescription(), CorrelationMessageID);
			}
			return base.LongDebugDescription();
		}
	}
}
