using System.Runtime.Serialization;

/// <summary>
/// One change set of the service; its id orders the change sets.
/// </summary>
[DataContract]
public class ChangeSetContract
{
    [DataMember] public int ID { get; set; }
}
