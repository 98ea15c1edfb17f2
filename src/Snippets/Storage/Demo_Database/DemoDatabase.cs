using System.Runtime.Serialization;

namespace Snippets.Storage.Demo_Database {
	/// <summary>
	/// The demo data file (JSON): label names, sidebar items with parents before their children,
	/// and snippets.
	/// </summary>
	[DataContract]
	public class DemoDatabase {
		[DataMember] public string[] Labels { get; set; }
		[DataMember] public SidebarItem[] SidebarItems { get; set; }
		[DataMember] public Snippet[] Snippets { get; set; }
	}
}
