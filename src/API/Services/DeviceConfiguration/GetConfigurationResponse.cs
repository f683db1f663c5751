/*
 * Parses the device configuration reply into named property lists. Once content is ready,
 * SetupFromResponse reads the configuration version and walks each configuration element. It
 * collects each one's name and value pairs and hands them to AddConfiguration, which creates the
 * dictionary on first use and keeps only non-empty, first-seen names. Errors use the first
 * error-node flavor and a DCS code prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;


namespace eBay.Common.eBay.API.Services.DeviceConfiguration
{
    public class GetConfigurationResponse : EbaySoaResponse
    {
        public string ConfigurationVersion { get; protected set; }
        /// <summary>
        /// Stays null unless at least one named configuration with a complete property is found.
        /// </summary>
        public Dictionary<string, NameValueList> Configurations { get; protected set; }

        public GetConfigurationResponse()
            : base("http://www.ebay.com/marketplace/mobile/v1/services")
        {
        }

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            if (IsContentReady())
            {
                ConfigurationVersion = contentNode.GetChildString(serviceNS , "configurationVersion");
                // Parse the configurations
                var configs = contentNode.Elements(serviceNS + "configuration");
                if (configs != null)
                {
                    foreach (var config in configs)
                    {
                        var configName = config.GetChildString(serviceNS, "name");
                        // A configuration with no name is skipped along with its properties.
                        if (!string.IsNullOrEmpty(configName))
                        {
                            var configProps = new NameValueList();
                            // Parse the properties
                            var props = config.Elements(serviceNS + "property");
                            if (props != null)
                            {
                                foreach (var prop in props)
                                {
                                    var propName = prop.GetChildString(serviceNS, "name");
                                    var propValue = prop.GetChildString(serviceNS, "value");
                                    // A property lacking either name or value is dropped. A
                                    // configuration whose properties are all incomplete therefore
                                    // ends up with an empty list, which AddConfiguration then
                                    // ignores.
                                    if (!string.IsNullOrEmpty(propName) && !string.IsNullOrEmpty(propValue))
                                    {
                                        configProps.Add(new NameValue<string>(propName, propValue));
                                    }
                                }
                            }
                            AddConfiguration(configName, configProps);
                        }
                    }
                }
            }
        }

        internal override ApiError ProcessErrorNode(XElement node)
        {
            return ProcessErrorNode_Flavor1(node);
        }

        public override string ErrorCodeDescription()
        {
            return base.ErrorCodeDescription("DCS");
        }

        protected void AddConfiguration(string configName, NameValueList configProperties)
        {
            // Empty names and null or empty property lists are ignored, so the dictionary only
            // ever holds lists with at least one entry.
            if (string.IsNullOrEmpty(configName) || configProperties == null || configProperties.Count <= 0) { return; }

            if (Configurations == null)
            {
                Configurations = new Dictionary<string, NameValueList>();
            }
            // On a repeated name the first configuration wins: the later one is discarded with a
            // warning in the log, so two entries named display keep the first one's properties.
            if (Configurations.ContainsKey(configName))
            {
                LoggingManager.Instance.LogApi(LoggingLevel.Warn, this, "GetConfigurationResponse contains duplicate configurations");
                return;
            }
            Configurations[configName] = configProperties;
        }
    }
}
