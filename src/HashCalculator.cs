using System.Security.Cryptography;

/// <summary>
/// Gives the SHA-256 hash of a text as hex text.
/// </summary>
public static class HashCalculator
{
    public static string ComputeHash(string text)
    {
        return TextHasher.ToHex(SHA256.Create(), text);
    }
}
