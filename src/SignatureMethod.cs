/// <summary>
/// The OAuth signature methods a request can be signed with.
/// </summary>
internal enum SignatureMethod
{
    HmacSha1,
    PlainText,
    RsaSha1,
}
