using System.IO;

/// <summary>
/// Packs a dropped file, or a folder with all it holds, into an archive.
/// </summary>
public sealed class FileCopier
{
    /// <summary>
    /// Writes an archive at target holding source, named relative to the folder it was dropped from.
    /// </summary>
    public void Copy(string source, string target)
    {
        string path = Path.GetFullPath(source);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
        using (ArchiveProcessor processor = ArchiveProcessor.OpenWriter(File.Create(target)))
        {
            processor.SetStripPrefix(Path.GetDirectoryName(path));
            processor.WriteEntry(ArchiveEntry.FromPath(path), true);
        }
    }
}
