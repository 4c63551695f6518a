using System.IO;

/// <summary>
/// Reads and writes the small text files the program keeps, such as the start counter.
/// </summary>
public static class FileStore
{
    public static string Read(string path)
    {
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    public static bool Exists(string path)
    {
        return File.Exists(path);
    }

    public static void Update(string path, string text)
    {
        File.WriteAllText(path, text);
    }

    public static void Save(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        Update(path, text);
    }
}
