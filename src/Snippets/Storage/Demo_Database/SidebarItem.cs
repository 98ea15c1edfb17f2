using System.Runtime.Serialization;

namespace Snippets.Storage.Demo_Database {
	/// <summary>
	/// A folder or group of the demo data; its parent is given by name.
	/// </summary>
	[DataContract]
	public class SidebarItem {
		[DataMember] public string Name { get; set; }
		[DataMember] public long Index { get; set; }
		[DataMember] public int ItemType { get; set; }
		[DataMember] public string Parent { get; set; }
	}
}
