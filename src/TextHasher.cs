using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hashes a text and gives the hash as lower-case hex text.
/// </summary>
public static class TextHasher
{
    public static string ComputeMd5Hex(string text)
    {
        return ToHex(MD5.Create(), text);
    }

    public static string Hash(string text)
    {
        return ToHex(SHA1.Create(), text);
    }

    internal static string ToHex(HashAlgorithm algorithm, string text)
    {
        using (algorithm)
        {
            byte[] hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(text));
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
