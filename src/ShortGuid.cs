using System;

internal static class ShortGuid
{
    public static String NewShortId()
    {
        return CreateNew(Guid.NewGuid());
    }

    /// <summary>
    /// Makes a 22-character id: 16 bytes give 24 Base64 characters, and the last two are always the
    /// "==" padding.
    /// </summary>
    private static String CreateNew(Guid guid)
    {
        // this should always work with endianness of x86, x64 and ARM
        var guidBytes = guid.ToByteArray();

        var uuidBytes  = ToUuidByteOrder(guidBytes);
        var uuidString = Convert.ToBase64String(uuidBytes);

        // we discard both '=' padding characters, as we know the uuid will always contain exactly 16 bytes
        return uuidString.Replace("==", String.Empty);
    }

    // reverses the byte order of the first three fields of the Guid byte array

    private static Byte[] ToUuidByteOrder(Byte[] guidBytes)
    {
        var uuidBytes = new Byte[16];

        for (var i = 0; i < 16; i++)
        {
            // first 4 bytes in reverse order
            if (i < 4)
            {
                uuidBytes[3 - i] = guidBytes[i];
            }

            // byte pair 5&6 in reverse order
            if ((i >= 4) && (i < 6))
            {
                uuidBytes[9 - i] = guidBytes[i];
            }

            // byte pair 7&8 in reverse order
            if ((i >= 6) && (i < 8))
            {
                uuidBytes[13 - i] = guidBytes[i];
            }

            // last 8 bytes stay the same order
            if (i >= 8)
            {
                uuidBytes[i] = guidBytes[i];
            }
        }

        return uuidBytes;
    }
}
