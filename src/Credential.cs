/// <summary>
/// An OAuth token and its secret. ToString gives the form kept in the settings (both parts
/// url-encoded and joined by '&amp;'), and Parse reads that form back.
/// </summary>
internal sealed class Credential
{
    private string m_Token;
    private string m_TokenSecret;

    public string GetToken()
    {
        return m_Token;
    }

    public void SetToken(string value)
    {
        m_Token = value;
    }

    public string GetTokenSecret()
    {
        return m_TokenSecret;
    }

    public void SetTokenSecret(string value)
    {
        m_TokenSecret = value;
    }

    /// <summary>
    /// Both the token and its secret are needed to sign a request.
    /// </summary>
    public bool IsValid()
    {
        return !string.IsNullOrEmpty(m_Token) && !string.IsNullOrEmpty(m_TokenSecret);
    }

    public override string ToString()
    {
        return UrlEncoder.Encode(m_Token) + "&" + UrlEncoder.Encode(m_TokenSecret);
    }

    public static Credential Parse(string value)
    {
        string[] parts = value.Split('&');
        Credential credential = new Credential();
        credential.SetToken(System.Uri.UnescapeDataString(parts[0]));
        credential.SetTokenSecret(parts.Length > 1 ? System.Uri.UnescapeDataString(parts[1]) : string.Empty);
        return credential;
    }
}
