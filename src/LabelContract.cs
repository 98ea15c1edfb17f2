using System.Runtime.Serialization;
using Snippets.Storage;

/// <summary>
/// A label as the online service and the sync queue carry it.
/// </summary>
[DataContract]
public class LabelContract
{
    [DataMember] public string Key { get; set; }
    [DataMember] public string Name { get; set; }

    public Label ConstructEntity()
    {
        return new Label { Key = Key, Name = Name };
    }
}
