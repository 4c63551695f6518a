using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// Writes entries into a tar archive.
/// </summary>
public sealed class ArchiveWriter : TarOutputStream
{
    /// <param name="bufferSize">The block factor: blocks of 512 bytes in a record.</param>
    public ArchiveWriter(Stream stream, int bufferSize) : base(stream, bufferSize, Encoding.UTF8)
    {
    }

    public void PutNextEntry(ArchiveEntry entry)
    {
        PutNextEntry(entry.Entry);
    }

    public int GetBufferSize()
    {
        return RecordSize;
    }

    /// <summary>
    /// Sets whether this writer owns, and so closes, the stream under it.
    /// </summary>
    public void SetBuffered(bool value)
    {
        IsStreamOwner = value;
    }
}
