using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// Reads the entries of a tar archive.
/// </summary>
public sealed class ArchiveReader : TarInputStream
{
    /// <param name="bufferSize">The block factor: blocks of 512 bytes in a record.</param>
    public ArchiveReader(Stream stream, int bufferSize) : base(stream, bufferSize, Encoding.UTF8)
    {
    }

    public new ArchiveEntry GetNextEntry()
    {
        TarEntry entry = base.GetNextEntry();
        return entry == null ? null : new ArchiveEntry(entry);
    }

    public int GetBufferSize()
    {
        return RecordSize;
    }

    /// <summary>
    /// Sets whether this reader owns, and so closes, the stream under it.
    /// </summary>
    public void SetBuffered(bool value)
    {
        IsStreamOwner = value;
    }
}
