/*
 * Produces the string pieces of OAuth 1.0 request signing. CreateBaseParameters supplies the
 * protocol parameters every request shares, and each Build...SignatureBase method adds its own,
 * sorts the list, joins it with BuildQueryString and formats the method, the encoded normalized
 * url and the encoded query into the base string the caller signs. AppendSignature and
 * BuildAuthorizationHeader then carry the signature to the service. BuildQueryString joins names
 * and values as given, so callers encode them first where needed.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Builds the OAuth parameters, signature base strings and authorization headers.
/// </summary>
internal sealed class RequestSigner
{
    /// <summary>
    /// Each pair is formatted with a looked-up template and the pairs are joined with a looked-up
    /// separator in list order; an empty list gives an empty string.
    /// </summary>
    public static string BuildQueryString(List<RequestParameter> parameters)
    {
        List<string> pairs = new List<string>();
        for (int i = 0; i < parameters.Count; i++)
        {
            pairs.Add(string.Format(StringResources.GetString(-1183894696), parameters[i].Name, parameters[i].GetValue()));
        }
        return string.Join(StringResources.GetString(-1183894710), pairs);
    }

    /// <summary>
    /// Returns scheme, host, port (only when not the default) and path of the url.
    /// </summary>
    private static string GetNormalizedUrl(string url)
    {
        // new Uri throws UriFormatException for a relative or malformed url, before any request is
        // made.
        Uri uri = new Uri(url);
        string normalized = string.Format(StringResources.GetString(-1183894718), uri.Scheme, uri.Host);
        // The port is added unless it is 80 with the first looked-up scheme or 443 with the
        // second: port 8080 fails both checks and is appended after a looked-up separator, while
        // port 80 with the first scheme skips the outer block.
        if (!(uri.Scheme == StringResources.GetString(-1183894670)) || uri.Port != 80)
        {
            if (!(uri.Scheme == StringResources.GetString(-1183894673)) || uri.Port != 443)
            {
                normalized = string.Concat(normalized, StringResources.GetString(-1183894757), uri.Port);
            }
        }
        // AbsolutePath excludes the query and fragment, so any query already in the url never
        // reaches this part of the base string.
        normalized += uri.AbsolutePath;
        return normalized;
    }

    /// <summary>
    /// These five parameters are shared by every signed request; the signature method name comes
    /// from GetSignatureMethodName, so an unsupported method throws here before anything is sent.
    /// </summary>
    private static List<RequestParameter> CreateBaseParameters(SignatureMethod signatureMethod, string timestamp, string nonce)
    {
        List<RequestParameter> parameters = new List<RequestParameter>();
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894765), StringResources.GetString(-1183894777)));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894723), nonce));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894749), timestamp));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183895339), GetSignatureMethodName(signatureMethod)));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183895312), StringResources.GetString(-1183895393)));
        return parameters;
    }

    public static string AppendSignature(string query, string signature)
    {
        // The signature is url-encoded and added after the unsigned query, giving the form body
        // that both token requests post.
        return string.Format(StringResources.GetString(-1183895422), query, StringResources.GetString(-1183895376), UrlEncoder.Encode(signature));
    }

    public static string BuildAuthorizeUrl(string query, Credential credential)
    {
        // The token goes under the same looked-up key used for the token elsewhere, inserted
        // without encoding.
        return string.Format(StringResources.GetString(-1183895462), query, StringResources.GetString(-1183894653), credential.GetToken());
    }

    public static string BuildRequestTokenSignatureBase(Uri uri, SignatureMethod signatureMethod, string timestamp, string nonce, out string query)
    {
        List<RequestParameter> parameters = CreateBaseParameters(signatureMethod, timestamp, nonce);
        // The request-token step adds one more fixed parameter and no token, since none exists
        // yet.
        parameters.Add(new RequestParameter(StringResources.GetString(-1183895480), StringResources.GetString(-1183895437)));
        // Sorting after all additions puts every parameter in the comparer's order; the out query
        // is the same string that is encoded into the base, so what is sent matches what is
        // signed.
        parameters.Sort(new RequestParameterComparer());
        query = BuildQueryString(parameters);
        // The method is fixed to POST here, matching how GetRequestToken sends the request.
        return string.Format(StringResources.GetString(-1183895447), HttpMethod.POST, UrlEncoder.Encode(GetNormalizedUrl(uri.ToString())), UrlEncoder.Encode(query));
    }

    public static string BuildAccessTokenSignatureBase(Uri uri, SignatureMethod signatureMethod, string timestamp, string nonce, Credential requestToken, string verifier, out string query)
    {
        List<RequestParameter> parameters = CreateBaseParameters(signatureMethod, timestamp, nonce);
        // Unlike the request-token step, this one carries the request token and the verifier, both
        // joined as given.
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894653), requestToken.GetToken()));
        parameters.Add(new RequestParameter(StringResources.GetString(-1183895521), verifier));
        parameters.Sort(new RequestParameterComparer());
        query = BuildQueryString(parameters);
        return string.Format(StringResources.GetString(-1183895447), HttpMethod.POST, UrlEncoder.Encode(GetNormalizedUrl(uri.ToString())), UrlEncoder.Encode(query));
    }

    public static string BuildSignatureBase(string url, HttpMethod method, SignatureMethod signatureMethod, string timestamp, string nonce, Credential credential, List<RequestParameter> extraParameters)
    {
        List<RequestParameter> parameters = CreateBaseParameters(signatureMethod, timestamp, nonce);
        parameters.Add(new RequestParameter(StringResources.GetString(-1183894653), credential.GetToken()));
        // A null extraParameters, as Delete passes, signs only the base parameters and the token.
        parameters.AddRange(extraParameters ?? new List<RequestParameter>());
        parameters.Sort(new RequestParameterComparer());
        // Here the HTTP method is the caller's; string.Format writes the enum value as its member
        // name.
        return string.Format(StringResources.GetString(-1183895447), method, UrlEncoder.Encode(GetNormalizedUrl(url)), UrlEncoder.Encode(BuildQueryString(parameters)));
    }

    /// <summary>
    /// Builds the authorization header value for a signed request.
    /// </summary>
    public static string BuildAuthorizationHeader(string nonce, string timestamp, SignatureMethod signatureMethod, Credential credential, string signature)
    {
        // The header repeats the protocol values the base string was built from, in a fixed order
        // rather than sorted, with a looked-up separator between pairs; only the signature is
        // encoded here. A change to CreateBaseParameters must be mirrored here, or the service's
        // rebuilt base string will not match the signature.
        StringBuilder header = new StringBuilder(StringResources.GetString(-1183895550));
        header.Append(string.Format(StringResources.GetString(-1183895509), StringResources.GetString(-1183894723), nonce));
        header.Append(StringResources.GetString(-1183895077));
        header.Append(string.Format(StringResources.GetString(-1183895509), StringResources.GetString(-1183894749), timestamp));
        header.Append(StringResources.GetString(-1183895077));
        header.Append(string.Format(StringResources.GetString(-1183895509), StringResources.GetString(-1183895312), StringResources.GetString(-1183895393)));
        header.Append(StringResources.GetString(-1183895077));
        header.Append(string.Format(StringResources.GetString(-1183895509), StringResources.GetString(-1183895339), GetSignatureMethodName(signatureMethod)));
        header.Append(StringResources.GetString(-1183895077));
        header.Append(string.Format(StringResources.GetString(-1183895509), StringResources.GetString(-1183894765), StringResources.GetString(-1183894777)));
        header.Append(StringResources.GetString(-1183895077));
        header.Append(string.Format(StringResources.GetString(-1183895509), StringResources.GetString(-1183894653), credential.GetToken()));
        header.Append(StringResources.GetString(-1183895077));
        header.Append(string.Format(StringResources.GetString(-1183895509), StringResources.GetString(-1183895376), UrlEncoder.Encode(signature)));
        return header.ToString();
    }

    /// <summary>
    /// Maps the three supported enum values to their protocol names; any other value throws
    /// NotSupportedException, which reaches callers of CreateBaseParameters and
    /// BuildAuthorizationHeader.
    /// </summary>
    private static string GetSignatureMethodName(SignatureMethod signatureMethod)
    {
        if (signatureMethod == SignatureMethod.HmacSha1)
        {
            return StringResources.GetString(-1183895086);
        }
        if (signatureMethod == SignatureMethod.PlainText)
        {
            return StringResources.GetString(-1183895102);
        }
        if (signatureMethod == SignatureMethod.RsaSha1)
        {
            return StringResources.GetString(-1183895054);
        }
        throw new NotSupportedException(StringResources.GetString(-1183895069));
    }
}
