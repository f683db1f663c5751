using System.IO;
using System.Xml;

namespace eBay.Common.eBay.API.Support
{
    /// <summary>
    /// Reads a stream as text and drops every character that XML does not allow, so a reply with
    /// stray control characters can still be parsed.
    /// </summary>
    public class XmlSanitizingStream : StreamReader
    {
        public XmlSanitizingStream(Stream stream)
            : base(stream, true)
        {
        }

        public override int Read(char[] buffer, int index, int count)
        {
            int read;
            int kept;
            do
            {
                read = base.Read(buffer, index, count);
                kept = 0;
                for (int i = 0; i < read; i++)
                {
                    char c = buffer[index + i];
                    if (XmlConvert.IsXmlChar(c) || char.IsSurrogate(c))
                        buffer[index + kept++] = c;
                }
            } while (read > 0 && kept == 0);
            return kept;
        }
    }
}
