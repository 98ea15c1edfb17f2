using System.Text;

/// <summary>
/// Percent-encoding as OAuth needs it (RFC 3986): the UTF-8 bytes of every character except
/// letters, digits and "-._~" become %XX with upper-case hex; null gives an empty string.
/// </summary>
internal static class UrlEncoder
{
    private const string Unreserved = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";

    public static string Encode(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        StringBuilder encoded = new StringBuilder();
        foreach (byte b in Encoding.UTF8.GetBytes(value))
        {
            if (Unreserved.IndexOf((char)b) > -1)
            {
                encoded.Append((char)b);
            }
            else
            {
                encoded.Append('%').Append(b.ToString("X2"));
            }
        }
        return encoded.ToString();
    }
}
