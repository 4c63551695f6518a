using System;
using System.IO;

/// <summary>
/// Extracts an archive into its own folder.
/// </summary>
public sealed class FileVerifier
{
    /// <returns>False when the file is not an archive that can be read and extracted.</returns>
    public bool Verify(string path, bool deleteArchive)
    {
        try
        {
            using (ArchiveProcessor processor = ArchiveProcessor.OpenReader(File.OpenRead(path)))
            {
                processor.ExtractTo(Path.GetDirectoryName(Path.GetFullPath(path)));
            }
        }
        catch (Exception)
        {
            return false;
        }
        if (deleteArchive)
        {
            File.Delete(path);
        }
        return true;
    }
}
