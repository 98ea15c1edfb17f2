using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// The JSON object of a successful reply; its items are the records asked for.
/// </summary>
[DataContract]
public class OkResponseContract<T>
{
    [DataMember] public List<T> Items { get; set; }
}
