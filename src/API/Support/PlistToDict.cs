/*
 * Converts a property-list dict XML element into a Dictionary by walking its children in document
 * order: a key element sets the current key, and the next non-key element supplies the value
 * stored under it. Values become a bool for true or false elements, a List<string> for array, a
 * nested dictionary (by recursion) for dict, and the element's text for anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Support
{
    public class PlistToDict
    {
        public static Dictionary<string, object> DictionaryFromPListXml(XElement dictNode)
        {
            // Returned as null when dictNode is null or has no children; an empty nested dict is
            // therefore stored as a null value.
            Dictionary<string, object> returnValue = null;
            try
            {
                IEnumerable<XElement> childs = dictNode.Elements();
                if (childs != null && childs.Count() > 0)
                {
                    returnValue = new Dictionary<string, object>();
                    string sKey = string.Empty;
                    object oValue = null;
                    foreach (XElement child in childs)
                    {
                        // Names are compared including their namespace, so only un-namespaced
                        // elements are recognised; a value that comes before any key is stored
                        // under the empty string.
                        if (child.Name == "key")
                            sKey = child.Value;
                        else
                        {
                            // derive the type of object to be set
                            if (child.Name.ToString().ToLower() == "true" || child.Name.ToString().ToLower() == "false")
                                oValue = Convert.ToBoolean(child.Name.ToString());
                            else if (child.Name.ToString().ToLower() == "array")
                            {
                                // Only string children of an array are kept; other item types are
                                // ignored, and an array with no string children yields an empty
                                // list.
                                IEnumerable<XElement> arrayNodes = child.Elements("string");
                                if (arrayNodes != null && arrayNodes.Count() > 0)
                                {
                                    List<string> oArrayValue = new List<string>();
                                    foreach (XElement inChild in arrayNodes)
                                        oArrayValue.Add(inChild.Value);

                                    oValue = oArrayValue;
                                }
                                else
                                    oValue = new List<string>();
                            }
                            else if (child.Name.ToString().ToLower() == "dict")
                                oValue = DictionaryFromPListXml(child);
                            else
                                oValue = child.Value;

                            // A repeated key makes Add throw; the empty catch then ends the walk,
                            // and the dictionary is returned with only the entries added before
                            // that point.
                            returnValue.Add(sKey, oValue);
                        }
                    }
                }
            }
            catch
            { }
            return returnValue;
        }
    } 
}
