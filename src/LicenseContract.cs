using System.Runtime.Serialization;
using Snippets.Storage;

/// <summary>
/// A licence as the online service carries it.
/// </summary>
[DataContract]
public class LicenseContract
{
    [DataMember] public string Key { get; set; }
    [DataMember] public string Name { get; set; }
    [DataMember] public string Text { get; set; }

    public License ConstructEntity()
    {
        return new License { Key = Key, Name = Name, Text = Text };
    }
}
