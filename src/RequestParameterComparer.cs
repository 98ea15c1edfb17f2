using System.Collections.Generic;

/// <summary>
/// The OAuth order of parameters: by name, then by value, both compared ordinally.
/// </summary>
internal sealed class RequestParameterComparer : IComparer<RequestParameter>
{
    public int Compare(RequestParameter x, RequestParameter y)
    {
        int result = string.CompareOrdinal(x.Name, y.Name);
        return result != 0 ? result : string.CompareOrdinal(x.GetValue(), y.GetValue());
    }
}
