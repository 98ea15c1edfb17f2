/*
 * Looks up single values in a body of '&'-separated name/value pairs: ParseParameters turns the
 * text into RequestParameter objects, and GetParameterValue scans them in order for the first
 * matching name, which the two public getters call with fixed looked-up keys.
 */
using System.Collections.Generic;

/// <summary>
/// Reads token values from a url-encoded response body.
/// </summary>
internal sealed class QueryStringParser
{
    private static List<RequestParameter> ParseParameters(string query)
    {
        if (string.IsNullOrEmpty(query))
        {
            return new List<RequestParameter>();
        }
        List<RequestParameter> parameters = new List<RequestParameter>();
        foreach (string pair in query.Split('&'))
        {
            // A pair holding the looked-up marker is split on '=', keeping parts[0] as the name
            // and parts[1] as the value; a pair without it becomes a name with an empty value.
            if (pair.IndexOf(StringResources.GetString(-1183894645)) > -1)
            {
                string[] parts = pair.Split('=');
                parameters.Add(new RequestParameter(parts[0], parts[1]));
            }
            else
            {
                parameters.Add(new RequestParameter(pair, string.Empty));
            }
        }
        return parameters;
    }

    private static string GetParameterValue(string query, string name)
    {
        foreach (RequestParameter parameter in ParseParameters(query))
        {
            if (parameter.Name == name)
            {
                return parameter.GetValue();
            }
        }
        // An absent name yields an empty string.
        return string.Empty;
    }

    public static string GetOAuthToken(string query)
    {
        return GetParameterValue(query, StringResources.GetString(-1183894653));
    }

    public static string GetOAuthTokenSecret(string query)
    {
        return GetParameterValue(query, StringResources.GetString(-1183894607));
    }
}
