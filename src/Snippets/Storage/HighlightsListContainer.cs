using System.Collections.Generic;
using System.Xml.Serialization;

namespace Snippets.Storage {
    /// <summary>
    /// The default highlights data file, as XmlSerializer reads it.
    /// </summary>
    [XmlRoot("Highlights")]
    public class HighlightsListContainer {
        [XmlElement("Highlight")]
        public List<HighlightContainer> Highlights = new List<HighlightContainer>();
    }
}
