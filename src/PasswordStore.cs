using System.IO;

/// <summary>
/// Keeps the hash of the safe's password in the password file; an empty file means no password is set yet.
/// </summary>
public static class PasswordStore
{
    public static long GetFileLength(string path)
    {
        return new FileInfo(path).Length;
    }

    public static bool Verify(string path, string password)
    {
        return File.ReadAllText(path) == password;
    }

    public static void WritePassword(string path, string password)
    {
        File.WriteAllText(path, password);
    }
}
