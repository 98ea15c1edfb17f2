/// <summary>
/// A parsed reply of the service: an item list, a service error or a plain error text.
/// </summary>
internal abstract class ResponseBase
{
}
