/// <summary>
/// Declares a source of Credential values and an enum of the GET, POST and DELETE request methods.
/// </summary>
internal interface ICredentialProvider
{
  Credential GetCredential();
}

internal enum HttpMethod
{
  GET,
  POST,
  DELETE,
}
