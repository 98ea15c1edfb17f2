using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// OAuth 1.0 signatures of a signature base; the key is the encoded consumer secret and the
/// encoded token secret joined by '&amp;'.
/// </summary>
internal static class SignatureGenerator
{
    /// <summary>
    /// The program's code holds no consumer secret, so requests are signed as by a consumer with
    /// an empty one.
    /// </summary>
    private const string ConsumerSecret = "";

    public static string Sign(string signatureBase, SignatureMethod signatureMethod, string tokenSecret)
    {
        string key = UrlEncoder.Encode(ConsumerSecret) + "&" + UrlEncoder.Encode(tokenSecret);
        if (signatureMethod == SignatureMethod.HmacSha1)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureBase)));
            }
        }
        if (signatureMethod == SignatureMethod.PlainText)
        {
            return key;
        }
        // RSA-SHA1 signs with a private key, and the program has none.
        throw new NotSupportedException(signatureMethod.ToString());
    }
}
