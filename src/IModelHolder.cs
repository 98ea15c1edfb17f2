internal interface IModelHolder
{
  /// <summary>
  /// Returns the Credential held for the caller.
  /// </summary>
  Credential GetModel();
}

internal enum HttpMethod
{
  GET,
  POST,
  DELETE,
}
