using System.Runtime.Serialization;

/// <summary>
/// The signed-in user as the service describes it.
/// </summary>
[DataContract]
public class UserInfoContract
{
}
