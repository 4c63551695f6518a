using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

/// <summary>
/// AES encryption of the safe's files, and the byte form of their headers.
/// </summary>
public static class CryptoHelper
{
    public const string EncryptedExtension = ".enc";

    /// <summary>
    /// Encrypts with a key and IV derived from the key alone, so that the same data and key give the same result.
    /// </summary>
    public static byte[] Encrypt(byte[] data, byte[] key)
    {
        return Transform(data, data.Length, key, key, true);
    }

    public static byte[] Decrypt(byte[] data, byte[] key)
    {
        return Transform(data, data.Length, key, key, false);
    }

    /// <summary>
    /// Encrypts the first count bytes with a key derived from the key and a fresh random salt.
    /// </summary>
    public static byte[] Encrypt(byte[] buffer, int count, byte[] key, out byte[] salt)
    {
        salt = new byte[16];
        using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        {
            random.GetBytes(salt);
        }
        return Transform(buffer, count, key, salt, true);
    }

    public static byte[] Decrypt(byte[] data, byte[] key, byte[] salt)
    {
        return Transform(data, data.Length, key, salt, false);
    }

    public static byte[] ToBytes(object value)
    {
        byte[] bytes = new byte[Marshal.SizeOf(value)];
        IntPtr pointer = Marshal.AllocHGlobal(bytes.Length);
        try
        {
            Marshal.StructureToPtr(value, pointer, false);
            Marshal.Copy(pointer, bytes, 0, bytes.Length);
        }
        finally
        {
            Marshal.FreeHGlobal(pointer);
        }
        return bytes;
    }

    public static object FromBytes(byte[] bytes, Type type)
    {
        IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(type));
        try
        {
            Marshal.Copy(bytes, 0, pointer, Marshal.SizeOf(type));
            return Marshal.PtrToStructure(pointer, type);
        }
        finally
        {
            Marshal.FreeHGlobal(pointer);
        }
    }

    /// <summary>
    /// Throws when the two hashes differ.
    /// </summary>
    public static bool CompareHashes(byte[] actual, byte[] expected)
    {
        if (!StructuralComparisons.StructuralEqualityComparer.Equals(actual, expected))
        {
            throw new CryptographicException("The decrypted data does not match the hash it was saved with.");
        }
        return true;
    }

    private static byte[] Transform(byte[] data, int count, byte[] key, byte[] salt, bool encrypt)
    {
        using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, salt, 1000))
        using (Aes aes = Aes.Create())
        {
            aes.Key = derived.GetBytes(32);
            aes.IV = derived.GetBytes(16);
            using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
            {
                return transform.TransformFinalBlock(data, 0, count);
            }
        }
    }
}
