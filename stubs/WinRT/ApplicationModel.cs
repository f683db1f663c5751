// Stand-in for Windows.ApplicationModel: the installed package (the program's own folder and the
// version of its entry assembly) and the resource loader, which reads the string tables (.resw) that
// ship in the Strings folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }

    public class PackageId
    {
        public PackageVersion Version
        {
            get
            {
                Version v = (Assembly.GetEntryAssembly() ?? typeof(PackageId).Assembly).GetName().Version ?? new Version(1, 0, 0, 0);
                return new PackageVersion { Major = (ushort)v.Major, Minor = (ushort)v.Minor, Build = (ushort)Math.Max(v.Build, 0), Revision = (ushort)Math.Max(v.Revision, 0) };
            }
        }
    }

    public class Package
    {
        public static Package Current { get; } = new Package();

        public StorageFolder InstalledLocation { get { return new StorageFolder(AppContext.BaseDirectory); } }

        public PackageId Id { get; } = new PackageId();
    }
}

namespace Windows.ApplicationModel.Resources
{
    public class ResourceLoader
    {
        private readonly Dictionary<string, string> _strings;

        /// <summary>Loads Strings/{last part of name}.resw from the program's folder.</summary>
        public ResourceLoader(string name)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Strings", name.Split('/').Last() + ".resw");
            _strings = XDocument.Load(file).Root.Elements("data")
                .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value"));
        }

        /// <summary>The string of that key, or an empty string for a missing key.</summary>
        public string GetString(string resource)
        {
            string value;
            return _strings.TryGetValue(resource, out value) ? value : string.Empty;
        }
    }
}
