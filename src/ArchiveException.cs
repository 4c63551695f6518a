using System;

/// <summary>
/// Thrown when an archive entry can't be extracted.
/// </summary>
public sealed class ArchiveException : Exception
{
    public ArchiveException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// Told of each entry an ArchiveProcessor reads or writes, with a message when the entry was skipped.
/// </summary>
public delegate void EntryProgressHandler(ArchiveProcessor processor, ArchiveEntry entry, string message);
