using System.Xml.Serialization;

/// <summary>
/// The XML envelope of a queued change's data (SyncQueues.Data); every type it may carry is listed.
/// </summary>
[XmlInclude(typeof(string[]))]
[XmlInclude(typeof(FieldEditActionContainer))]
[XmlInclude(typeof(SidebarItemContract))]
[XmlInclude(typeof(SnippetContract))]
[XmlInclude(typeof(LabelContract))]
public class ChangesContainer
{
    public object Data { get; set; }
}
