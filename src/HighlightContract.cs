/*
 * Serializes five data members of a highlight; ConstructEntity copies each into a fresh Highlight
 * entity on every call, without consulting the store.
 */
using System.Runtime.Serialization;
using Snippets.Storage;

/// <summary>
/// A highlight as the online service carries it.
/// </summary>
[DataContract]
public class HighlightContract
{
    [DataMember] public string Key { get; set; }
    [DataMember] public string Name { get; set; }
    /// <summary>
    /// Config passes through as text, unparsed.
    /// </summary>
    [DataMember] public string Config { get; set; }
    [DataMember] public bool IsDefault { get; set; }
    [DataMember] public bool IsHidden { get; set; }

    public Highlight ConstructEntity()
    {
        return new Highlight { Key = Key, Name = Name, Config = Config, IsDefault = IsDefault, IsHidden = IsHidden };
    }
}
