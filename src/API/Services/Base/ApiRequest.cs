/*
 * Abstract base for API calls. Subclasses supply the URL, content type, header and body setup, and
 * the payload writer, while BuildResponse creates the response object from ResponseClass.
 * XmlApiRequest adds an XML body that is built lazily on the first write, either as a plain
 * document or inside a SOAP 1.2 envelope. Its node helpers qualify every element with the service
 * namespace.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Tracking;
using System;
using System.IO;
using System.Net;
using System.Globalization;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.eBay.API.Services.Base
{
    public abstract class ApiRequest
    {
    #region GUID

        /// <summary>
        /// Each request gets a fresh GUID when constructed, and the debug descriptions show it.
        /// </summary>
        public Guid UniqueId { get; private set; }

    #endregion

    #region Retry flag

        /// <summary>
        /// Retry on recoverable errors, may be overriden only if a request should never be retried
        /// </summary>
        public bool RetryOnRecoverableError { get; protected set; }

    #endregion

    #region ResponseClass

        /// <summary>
        /// The datamanger will supply this parameter.
        /// </summary>
        internal Type ResponseClass { set; get; }

    #endregion

    #region Sender property

        public object SenderObject { get; set; }

    #endregion

    #region ContentLength property

        public long ContentLength { get; set; }

    #endregion

    #region IsCancelled

        /// <summary>
        /// Only a flag; CancelRequest sets it, and nothing in this class checks it.
        /// </summary>
        public bool IsCancelled { get; set; }

    #endregion

    #region SentTime

        public DateTime? SentTime { get; set; }

    #endregion

    #region Constructor

        public ApiRequest()
        {
            this.UniqueId = Guid.NewGuid();
            this.RetryOnRecoverableError = true;
        }

    #endregion // Constructor

    // Implement in inherited class.

    #region Print Debug Info (virtual)

        public virtual string ShortDebugDescription()
        {
            StringBuilder str = new StringBuilder();

            str = str.Append(this.GetType().ToString());
            str = str.AppendLine(" (GUID=" + UniqueId.ToString() + ")");
            
            return str.ToString();
        }

        public virtual string LongDebugDescription()
        {
            StringBuilder str = new StringBuilder();

            str = str.Append(this.ShortDebugDescription());
            // base.ToString() here is object.ToString(), so the type name appears a second time.
            str = str.Append(base.ToString());

            return str.ToString();
        }

        public override string ToString()
        {
            return this.ShortDebugDescription();
        }

    #endregion

    #region Abstract methods

        internal abstract string ApiUrl();
        internal abstract string HttpContentType();

        //
        // Request handling
        //

        internal abstract void ConfigureURLRequestHeaders(HttpWebRequest urlRequest);
        internal abstract void ConfigureURLRequestBody(HttpWebRequest urlRequest);

        internal abstract bool CanWriteData();
        internal abstract void WriteDataToStream(StreamWriter streamWriter);

    #endregion
    #region SetRequestHeader

        /// <summary>
        /// A non-empty value wins, then a non-empty default. If both are empty the header is left
        /// as it was.
        /// </summary>
        public void SetRequestHeaderValue(HttpWebRequest urlRequest, string key, string value, string defaultValue=null)
        {
            if (!string.IsNullOrEmpty(value))
            {
                urlRequest.Headers[key] = value;
            }
            else if(!string.IsNullOrEmpty(defaultValue))
            {
                urlRequest.Headers[key] = defaultValue;
            }
        }
    #endregion
    #region BuildResponse

        internal ApiResponse BuildResponse()
        {
            // ResponseClass must be set to a type with a public parameterless constructor that
            // derives from ApiResponse; otherwise CreateInstance or the cast throws.
            ApiResponse response = (ApiResponse)Activator.CreateInstance(this.ResponseClass);
            response.Request = this;

            return response;
        }

    #endregion
    #region CancelRequest

        /// <summary>
        /// Cancels a request, without sending any notification. Only and ApiRequest can call
        /// this method.
        /// </summary>
        static public ApiRequest CancelRequest(ApiRequest request)
        {
            // Returning null lets a caller cancel and clear its own reference in one assignment.
            if (request != null)
            {
                request.IsCancelled = true;
            }

            return null;
        }

    #endregion
    }


    public abstract class XmlApiRequest : ApiRequest
    {
        internal abstract void BuildRequest();    // Must be implemented in the inherited class

        public XmlApiRequest(XNamespace serviceNamespace)
            : base()
        {
            _serviceNS = serviceNamespace;
        }

        #region Namespace / document members

        protected XNamespace _serviceNS;

        /// <summary>
        /// The document being sent, its root element, and for SOAP requests the Body element that
        /// payload goes into.
        /// </summary>
        protected XDocument _xmlBody;
        protected XElement _rootNode;
        protected XElement _soapBodyNode;

        #endregion Namespace / document members

        #region Build flag

        /// <summary>
        /// Makes WriteDataToStream call BuildRequest only once, so later writes resend the same
        /// document.
        /// </summary>
        protected bool _hasBeenBuilt;

        #endregion Build flag

        // Requests MAY implement this if they need specific content type.

        internal override string HttpContentType()
        {
            // Content type flat text/xml
            return "text/xml; charset=UTF-8";      // utf-8 is always safe.
        }

        internal override void ConfigureURLRequestHeaders(HttpWebRequest urlRequest)
        {
            urlRequest.Method = "POST";
            urlRequest.ContentType = this.HttpContentType();
        }

        internal override void ConfigureURLRequestBody(HttpWebRequest urlRequest)
        {
            //
            // Body, nothing to do for attachment style.  Otherwise, we could write data here.
            //
        }

        internal override bool CanWriteData()
        {
            return true;
        }


        internal override void WriteDataToStream(StreamWriter streamWriter)
        {
            if (_hasBeenBuilt == false)
            {
                BuildRequest();

                // BuildRequest must leave _xmlBody set, since it is read here before the null
                // check below. ContentLength becomes the character count of the default ToString
                // output.
                this.ContentLength = this._xmlBody.ToString().Length;

                _hasBeenBuilt = true;
            }

            if (_xmlBody != null)
            {
                // Write without indenting.
                _xmlBody.Save(streamWriter, SaveOptions.DisableFormatting);
            }
        }

        public override string LongDebugDescription()
        {
            StringBuilder str = new StringBuilder();

            str.Append(this.ShortDebugDescription());

            if (_xmlBody != null)
            {
                str = str.Append(_xmlBody.ToString());
            }
            else
            {
                str = str.Append(base.LongDebugDescription());
            }

            return str.ToString();
        }

        internal void BuildXmlBodyAsXmlDocument()
        {
            // _rootNode must already be set; each call replaces any earlier document.
            _xmlBody = new XDocument( 
                new XDeclaration("1.0", "utf-8", "yes"));

            _xmlBody.Add(_rootNode);
        }

        internal void BuildSoapEnvelope()
        {
            //
            // eBay requiries a SOAP Envelope with
            // a Header and a Body, so let's build it...
            //

            if (_xmlBody == null)
            {
                // The SOAP 1.2 envelope namespace, with prefixes "soap" for the envelope and "ser"
                // for the service.
                XNamespace soapNS = "http://www.w3.org/2003/05/soap-envelope";

                // Only runs when no document exists yet, so a later call, or one after
                // BuildXmlBodyAsXmlDocument, changes nothing.
                _rootNode = new XElement(soapNS + "Envelope",
                        new XAttribute(XNamespace.Xmlns + "soap", soapNS),
                        new XAttribute(XNamespace.Xmlns + "ser", _serviceNS)
                    );

                // Create the document.
                _xmlBody = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"));

                _xmlBody.Add(_rootNode);

                _soapBodyNode = new XElement(soapNS + "Body");
                // Subclasses place their payload under _soapBodyNode; AddNodeToXmlBodyRootNode
                // adds beside the Body instead.
                _rootNode.Add(_soapBodyNode);
            }
        }


        #region Add node helper methods

        internal void AddNodeToXmlBodyRootNode(XElement inNode)
        {
            _rootNode.Add(inNode);
        }

        internal void AddNodeToXmlBodyRootNode(string name, string value)
        {
            this.AddNodeToXmlBodyRootNode(this.CreateNode(name, value));
        }

        internal void AddNodeToXmlBodyRootNode(string name, int value)
        {
            this.AddNodeToXmlBodyRootNode(this.CreateNode(name, value.ToString()));
        }

        internal void AddNodeToXmlBodyRootNode(string name, double value)
        {
            // Formats with the current culture, so 1.5 can become "1,5", while CreateNode(string,
            // double) always gives "1.5".
            this.AddNodeToXmlBodyRootNode(this.CreateNode(name, value.ToString()));
        }

        internal void AddNodeToXmlBodyRootNode(string name, bool value)
        {
            this.AddNodeToXmlBodyRootNode(this.CreateNode(name, value));
        }

        #endregion
        #region Create Node helper methods

        internal XElement CreateNode(string name)
        {
            return new XElement(_serviceNS + name);
        }

        internal XElement CreateNode(string name, string value)
        {
            return new XElement(_serviceNS + name, value);
        }

        internal XElement CreateNode(string name, int value)
        {
            return this.CreateNode(name, value.ToString());
        }

        internal XElement CreateNode(string name, double value)
        {
            // The invariant culture keeps a dot as the decimal mark whatever the device's culture.
            return this.CreateNode(name, value.ToString(CultureInfo.InvariantCulture));
        }

        internal XElement CreateNode(string name, bool value)
        {
            // XElement writes bool content as lowercase "true" or "false".
            return new XElement(_serviceNS + name, value);
        }

        #endregion
    }
}
