using System.Runtime.Serialization;

namespace Snippets.Storage.Demo_Database {
	/// <summary>
	/// A snippet of the demo data; its highlight, labels and groups are given by name.
	/// </summary>
	[DataContract]
	public class Snippet {
		[DataMember] public string Name { get; set; }
		[DataMember] public string Code { get; set; }
		[DataMember] public string Comment { get; set; }
		[DataMember] public string RelatedUrl { get; set; }
		[DataMember] public string ExpanderTrigger { get; set; }
		[DataMember] public string Highlight { get; set; }
		[DataMember] public string[] Labels { get; set; }
		[DataMember] public string[] Groups { get; set; }
	}
}
