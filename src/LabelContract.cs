using System.Runtime.Serialization;
using Snippets.Storage;

/// <summary>
/// A label as the online service and the sync queue carry it.
/// </summary>
[DataContract]
public class LabelContract
{
    public LabelContract()
    {
    }

    public LabelContract(Label label)
    {
        Key = label.Key;
        Name = label.Name;
    }

    [DataMember] public string Key { get; set; }
    [DataMember] public string Name { get; set; }

    public Label ConstructEntity()
    {
        return new Label { Key = Key, Name = Name };
    }
}
