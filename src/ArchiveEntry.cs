using System;
using System.IO;
using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// One entry of a tar archive, and the file or folder it was made from.
/// </summary>
public sealed class ArchiveEntry : ICloneable
{
    internal readonly TarEntry Entry;

    internal ArchiveEntry(TarEntry entry)
    {
        Entry = entry;
    }

    /// <summary>
    /// Makes an entry for a file or folder, named by its path as given.
    /// </summary>
    public static ArchiveEntry FromPath(string path)
    {
        TarEntry entry = TarEntry.CreateEntryFromFile(path);
        entry.Name = path;
        return new ArchiveEntry(entry);
    }

    public object Clone()
    {
        return new ArchiveEntry((TarEntry)Entry.Clone());
    }

    public string GetName()
    {
        return Entry.Name;
    }

    public void SetName(string value)
    {
        Entry.Name = value;
    }

    public bool IsDirectory()
    {
        return Entry.IsDirectory;
    }

    public long GetSize()
    {
        return Entry.Size;
    }

    public void SetSize(long value)
    {
        Entry.Size = value;
    }

    public string GetOwner()
    {
        return Entry.UserName;
    }

    public void SetOwner(string value)
    {
        Entry.UserName = value;
    }

    public int GetFlags()
    {
        return Entry.TarHeader.Mode;
    }

    public void SetFlags(int value)
    {
        Entry.TarHeader.Mode = value;
    }

    public string GetComment()
    {
        return Entry.GroupName;
    }

    public void SetComment(string value)
    {
        Entry.GroupName = value;
    }

    public string GetSourcePath()
    {
        return Entry.File;
    }

    /// <summary>
    /// Makes entries for what the folder holds, taking the values of a recursive write in progress.
    /// </summary>
    public ArchiveEntry[] GetChildren()
    {
        if (!IsDirectory())
        {
            return new ArchiveEntry[0];
        }
        string[] paths = Directory.GetFileSystemEntries(GetSourcePath());
        ArchiveEntry[] children = new ArchiveEntry[paths.Length];
        for (int i = 0; i < paths.Length; i++)
        {
            children[i] = FromPath(paths[i]);
            ProgressTracker.Apply(children[i]);
        }
        return children;
    }
}
