/*
 * Produces request timestamps and random numeric nonces from one shared cryptographic generator.
 */
using System;
using System.Security.Cryptography;

/// <summary>
/// Генерация служебных значений для запросов
/// </summary>
internal static class IdGenerator
{
    private static readonly RandomNumberGenerator Generator = RandomNumberGenerator.Create();

    public static string GetTimestamp()
    {
        return TimeStamper.ToUnixTime(DateTime.Now).ToString();
    }

    public static string GenerateNonce()
    {
        var bytes = new byte[4];
        lock (Generator)
        {
            Generator.GetBytes(bytes);
        }

        // The result lies in 123400..9999998; for example 10000000 gives 10000000 % 9876599 =
        // 123401, plus 123400 = 246801.
        return (123400 + BitConverter.ToUInt32(bytes, 0) % (9999999 - 123400)).ToString();
    }
}
