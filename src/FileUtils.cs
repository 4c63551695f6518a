using System.IO;

/// <summary>
/// Path and folder helpers for the items kept in the safe.
/// </summary>
public static class FileUtils
{
    /// <summary>
    /// Gives the name shown for an item: the original's name, without its folder and the extensions the program adds.
    /// </summary>
    public static string GetDisplayName(string path)
    {
        string name = Path.GetFileName(path);
        foreach (string extension in new string[] { CryptoHelper.EncryptedExtension, ResourceStrings.Get(551098303) })
        {
            if (name.EndsWith(extension))
            {
                name = name.Substring(0, name.Length - extension.Length);
            }
        }
        return name;
    }

    public static string GetFolderPath(string path)
    {
        return Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
    }

    public static void DeleteDirectory(string path)
    {
        Directory.Delete(path, true);
    }

    public static long GetDirectorySize(string folder)
    {
        long size = 0L;
        foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
        {
            size += new FileInfo(file).Length;
        }
        return size;
    }
}
