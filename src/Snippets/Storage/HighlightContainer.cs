using System.Xml.Serialization;

namespace Snippets.Storage {
    /// <summary>
    /// One highlight of the default highlights data file.
    /// </summary>
    public class HighlightContainer {
        [XmlAttribute]
        public string Name;

        [XmlElement]
        public string Config;

        [XmlAttribute]
        public bool IsDefault;

        [XmlAttribute]
        public bool IsHidden;
    }
}
