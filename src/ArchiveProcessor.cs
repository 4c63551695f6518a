using System;
using System.IO;
using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// This class reads entries out of an archive reader or writes entries into an archive writer.
/// </summary>
public sealed class ArchiveProcessor : IDisposable
{
	/// <summary>
	/// Returned by GetBufferSize only when neither a reader nor a writer is set.
	/// </summary>
	private const int DEFAULT_BUFFER_SIZE = 10240;

	private bool m_overwrite;
	private bool m_convertLineEndings;
	private int m_overrideSize;
	private int m_overrideFlags;
	private string m_stripPrefix;
	private string m_prependPath;
	private bool m_hasOverride;
	/// <summary>
	/// Exactly one of m_reader and m_writer is set, by whichever constructor the factory method
	/// calls; the reading methods use the reader and the writing methods use the writer.
	/// </summary>
	private ArchiveReader m_reader;
	private ArchiveWriter m_writer;
	private bool disposed;
	private string m_overrideName = string.Empty;
	private string m_overrideComment = string.Empty;

	private ArchiveProcessor()
	{
	}
	
	/// <summary>
	/// Constructor which accepts an archive reader.
	/// </summary>
	/// <param name="reader">ArchiveReader This is the stream the entries are read from.</param>
	private ArchiveProcessor(ArchiveReader reader)
	{
		if ( null == reader )
			throw new System.ArgumentNullException(ResourceStrings.GetString(551104414));
		m_reader = reader;
	}

	/// <summary>
	/// Constructor which accepts an archive writer.
	/// </summary>
	/// <param name="writer">ArchiveWriter This is the stream the entries are written to.</param>
	private ArchiveProcessor(ArchiveWriter writer)
	{
		if ( null == writer )
			throw new System.ArgumentNullException(ResourceStrings.GetString(551104414));
		m_writer = writer;
	}
	
	private EntryProgressHandler m_progressHandler;

	/// <summary>
	/// Adds a listener for the progress events raised while entries are processed.
	/// </summary>
	/// <param name="handler">EntryProgressHandler This is the listener to add to the listeners
	/// list.</param>
	public void AddProgressHandler( EntryProgressHandler handler)
	{
		// If another thread swaps m_progressHandler between the read and CompareExchange, the loop
		// retries with the newer list, so neither registration is lost. Adding a null handler
		// leaves the list as it is.
		EntryProgressHandler oldHandler = m_progressHandler;
		EntryProgressHandler assumed;
		do
		{
			assumed = oldHandler;
			EntryProgressHandler newHandler = (EntryProgressHandler) System.Delegate.Combine(assumed, handler);
			oldHandler = System.Threading.Interlocked.CompareExchange(ref m_progressHandler, newHandler, assumed);
		} while (oldHandler != assumed);
	}
	
	/// <summary>
	/// Removes a listener so that it stops receiving progress events.
	/// </summary>
	/// <param name="handler">EntryProgressHandler This is the listener to remove
	/// from the listeners list.</param>
	public void RemoveProgressHandler( EntryProgressHandler handler)
	{
		// Same retry loop as AddProgressHandler. Removing a handler that is not registered leaves
		// the list unchanged.
		EntryProgressHandler oldHandler = m_progressHandler;
		EntryProgressHandler assumed;
		do
		{
			assumed = oldHandler;
			EntryProgressHandler newHandler = (EntryProgressHandler) System.Delegate.Remove(assumed, handler);
			oldHandler = System.Threading.Interlocked.CompareExchange(ref m_progressHandler, newHandler, assumed);
		} while (oldHandler != assumed);
	}
	
	/// <summary>
	/// This method is used to fire progress event messages to
	/// the listeners registered for this event.
	/// </summary>
	/// <param name="entry">ArchiveEntry This is the entry to pass to
	/// the receivers of the event.</param>
	/// <param name="message">string This is an error message to display
	/// if there is one</param>
	private void OnProgress( ArchiveEntry entry, string message)
	{
		// The field is read once into a local, so a concurrent RemoveProgressHandler cannot null
		// it between the check and the call.
		EntryProgressHandler handler = m_progressHandler;
		if (null != handler)
		{
			handler(this, entry, message);
		}
	}
	
	/// <summary>
	/// This method is used to create a processor that reads from a stream.
	/// </summary>
	/// <param name="stream">Stream This is the input stream with which to create
	/// the instance.</param>
	/// <returns></returns>
	public static ArchiveProcessor OpenReader( System.IO.Stream stream)
	{
		if ( stream == null )
		{
			throw new System.ArgumentNullException(ResourceStrings.GetString(551100993));
		}
		
		// An ArchiveReader is used as it is; any other stream is wrapped in a new ArchiveReader
		// with TarBuffer.DefaultBlockFactor as the size.
		ArchiveReader reader = stream as ArchiveReader;
		ArchiveProcessor processor;
		if ( reader != null )
		{
			processor = new ArchiveProcessor( reader );
		}
		else
		{
			processor = OpenReader(stream, TarBuffer.DefaultBlockFactor);
		}
		
		return processor;
	}
	
	/// <summary>
	/// This method is used to create a processor that reads from a stream.
	/// </summary>
	/// <param name="stream">Stream This is the input stream to use.</param>
	/// <param name="bufferSize">int This is the read buffer size to use.</param>
	/// <returns></returns>
	public static ArchiveProcessor OpenReader( System.IO.Stream stream, int bufferSize)
	{
		if ( stream == null )
		{
			throw new System.ArgumentNullException(ResourceStrings.GetString(551100993));
		}
		
		// This overload always builds a new ArchiveReader, so it refuses a stream that already is
		// one; such streams go through the one-argument overload.
		if ( stream is ArchiveReader )
		{
			throw new System.ArgumentException(ResourceStrings.GetString(551094911));
		}
		
		return new ArchiveProcessor(new ArchiveReader( stream, bufferSize));
	}
	
	/// <summary>
	/// This method is used to create a processor that writes to a stream.
	/// </summary>
	/// <param name="stream">Stream This is the output stream to use.</param>
	/// <returns></returns>
	public static ArchiveProcessor OpenWriter( System.IO.Stream stream)
	{
		if ( stream == null )
		{
			throw new System.ArgumentNullException(ResourceStrings.GetString(551100909));
		}
		
		// Same rule as OpenReader: an ArchiveWriter is used as it is, and anything else is
		// wrapped.
		ArchiveWriter writer = stream as ArchiveWriter;
		ArchiveProcessor processor;
		if ( writer != null )
		{
			processor = new ArchiveProcessor( writer );
		}
		else
		{
			processor = OpenWriter(stream, TarBuffer.DefaultBlockFactor);
		}
		
		return processor;
	}
	
	/// <summary>
	/// This method is used to create a processor that writes to a stream.
	/// </summary>
	/// <param name="stream">Stream This is the output stream to use.</param>
	/// <param name="bufferSize">int This is the buffer size to use.</param>
	/// <returns></returns>
	public static ArchiveProcessor OpenWriter( System.IO.Stream stream, int bufferSize)
	{
		if ( stream == null )
		{
			throw new System.ArgumentNullException(ResourceStrings.GetString(551100909));
		}
		
		// Mirrors OpenReader: an existing ArchiveWriter must go through the one-argument overload.
		if ( stream is ArchiveWriter )
		{
			throw new System.ArgumentException(ResourceStrings.GetString(551094878));
		}
		
		return new ArchiveProcessor(new ArchiveWriter( stream, bufferSize));
	}

	/// <summary>
	/// Sets the flag checked when an extracted file already exists.  While it is set,
	/// existing files are left untouched and a progress message is raised.
	/// </summary>
	/// <param name="value">bool The value for the flag.</param>
	public void SetOverwrite( bool value)
	{
		// Like the other accessors, this throws once Close, Finish or Dispose has run; the flag
		// never goes back to false.
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		m_overwrite = value;
	}
	
	/// <summary>
	/// Gets whether line endings of text files are converted.
	/// </summary>
	/// <returns>bool True if line endings are converted.</returns>
	public bool IsConvertingLineEndings()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		return m_convertLineEndings;
	}

	/// <summary>
	/// Sets whether line endings of text files are converted.
	/// </summary>
	/// <param name="value">bool True to convert line endings.</param>
	public void SetConvertLineEndings( bool value)
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		m_convertLineEndings = value;
	}
	
	/// <summary>
	/// Sets whether line endings of text files are converted.
	/// </summary>
	/// <param name="value">bool True to convert line endings.</param>
	public void SetTextConversion( bool value)
	{
		// Writes the same field as SetConvertLineEndings, so the two setters are interchangeable.
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		m_convertLineEndings = value;
	}

	/// <summary>
	/// Gets the path put in front of entry names when they are written.
	/// </summary>
	/// <returns>string The path, or null when none is used.</returns>
	public string GetPrependPath()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		return m_prependPath;
	}

	/// <summary>
	/// Sets the path put in front of entry names when they are written.
	/// </summary>
	/// <param name="value">string The path, or null to use none.</param>
	public void SetPrependPath( string value)
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		m_prependPath = value;
	}
	
	/// <summary>
	/// Gets the prefix removed from entry names when they are written.
	/// </summary>
	/// <returns>string The prefix, or null when none is removed.</returns>
	public string GetStripPrefix()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		return m_stripPrefix;
	}

	/// <summary>
	/// Sets the prefix removed from entry names when they are written.
	/// </summary>
	/// <param name="value">string The prefix, or null to remove none.</param>
	public void SetStripPrefix( string value)
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		m_stripPrefix = value;
	}

	/// <summary>
	/// Sets the values written into each entry in place of its own, and turns the override on.
	/// </summary>
	/// <param name="size">int The size to write.</param>
	/// <param name="name">string The name to write.</param>
	/// <param name="flags">int The flags to write.</param>
	/// <param name="comment">string The comment to write.</param>
	public void SetOverride( int size, string name, int flags, string comment)
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		m_overrideSize = size;
		m_overrideName = name;
		m_overrideFlags = flags;
		m_overrideComment = comment;
		// SetHasOverride(false) turns the override off again but keeps these values.
		m_hasOverride = true;
	}

	public bool HasOverride()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		return m_hasOverride;
	}

	public void SetHasOverride( bool value)
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		m_hasOverride = value;
	}

	public int GetOverrideSize()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		return m_overrideSize;
	}

	public string GetOverrideName()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		return m_overrideName;
	}

	public int GetOverrideFlags()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		return m_overrideFlags;
	}

	public string GetOverrideComment()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		return m_overrideComment;
	}
	
	/// <summary>
	/// Gets the current buffer size of the underlying reader or writer.
	/// </summary>
	public int GetBufferSize()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		if (m_reader != null)
		{
			return m_reader.GetBufferSize();
		}
		else if (m_writer != null)
		{
			return m_writer.GetBufferSize();
		}
		else
		{
			// Reached only when neither a reader nor a writer is set.
			return DEFAULT_BUFFER_SIZE;
		}
	}
	
	/// <summary>
	/// Passes the flag to the underlying reader, or to the writer when there is no reader.
	/// </summary>
	/// <param name="value">bool The value for the flag.</param>
	public void SetBuffered( bool value)
	{
		if (m_reader != null)
		{
			m_reader.SetBuffered(value);
		}
		else
		{
			m_writer.SetBuffered(value);
		}
	}
	
	/// <summary>
	/// This method finishes the work and releases the streams.
	/// </summary>
	public void Finish()
	{
		// Same as Close: it flushes and closes the writer, closes the reader and marks the
		// instance disposed.
		Close();
	}

	/// <summary>
	/// This method reads every entry from the stream and raises a progress event for each.
	/// </summary>
	public void ListEntries()
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}

		while (true)
		{
			// A null entry ends the loop. Each entry before it raises one progress event with a
			// null message.
			ArchiveEntry entry = m_reader.GetNextEntry();
			
			if ( null == entry )
			{
				break;
			}
		
			// Fire an event if planned.
			OnProgress(entry, null);
		}
	}
	
	/// <summary>
	/// This method unzips the contents read from the stream to a path.
	/// </summary>
	/// <param name="destination">string This is the destination folder to unzip the 
	/// contents to.</param>
	public void ExtractTo( string destination)
	{
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}

		while (true)
		{
			// Entries are extracted in archive order, and an exception from one entry stops the
			// rest.
			ArchiveEntry entry = m_reader.GetNextEntry();
			
			if ( null == entry )
			{
				break;
			}
		
			// Go for the files.
			ExtractEntry(destination, entry);
		}
	}
	
	/// <summary>
	/// This method unzips the contents of the entry to an arbitrary base directory.
	/// </summary>
	/// <param name="destination">string</param>
	/// <param name="entry">ArchiveEntry</param>
	private void ExtractEntry( string destination,  ArchiveEntry entry)
	{
		OnProgress(entry, null);

		// Make a workable file out of the name.
		string fileToUnzipTo = entry.GetName();
		// Path.Combine returns its second argument unchanged when that argument is rooted, so the
		// root is cut off first. Example on Windows: C:\a\b.txt becomes a\b.txt.
		if (System.IO.Path.IsPathRooted(fileToUnzipTo))
		{
			fileToUnzipTo = fileToUnzipTo.Substring(System.IO.Path.GetPathRoot(fileToUnzipTo).Length);
		}
		// Forward slashes in the name become the local separator before combining.
		fileToUnzipTo = fileToUnzipTo.Replace('/', System.IO.Path.DirectorySeparatorChar);

		// Combine to and from.
		string pathToUnzipTo = System.IO.Path.Combine( destination , fileToUnzipTo);
		// Names with ".." segments can still resolve outside the destination once the root is
		// removed. For example, ../x under C:\out resolves to C:\x. Such an entry throws and stops
		// the extraction.
		if ( false == IsInsideFolder(destination, pathToUnzipTo) )
		{
			throw new ArchiveException( "Entry name points outside the destination folder: " + entry.GetName(), null);
		}
		
		// Check for and create a directory if needed.
		if (entry.IsDirectory())
		{
			// A directory entry only creates the folder; no data is read for it.
			EnsureDirectory(pathToUnzipTo);
			return;
		}
		
		// it's a file.  Make sure the heirarchy exists above this.
		string dirStub = System.IO.Path.GetDirectoryName(pathToUnzipTo);
		EnsureDirectory( dirStub);

		// decide if it's safe to write.
		bool writeIt = true;
		
		System.IO.FileInfo currInfo = new FileInfo(pathToUnzipTo);
		if ( currInfo.Exists == true )
		{
			if ( m_overwrite == true )
			{
				OnProgress(entry, ResourceStrings.GetString(551094826));
				writeIt = false;
			}
			else if ( (currInfo.Attributes & System.IO.FileAttributes.ReadOnly) == FileAttributes.ReadOnly )
			{
				// A read-only file is left in place, since File.Create would throw on it.
				OnProgress(entry, ResourceStrings.GetString(551095280));
				writeIt = false;
			}
		}
		
		if ( writeIt == true )
		{
			// Write the file properly.
			bool doStripCRs = false;
			System.IO.Stream output = System.IO.File.Create(pathToUnzipTo);
			byte[] buffer = new byte[32*1024];
			// The first chunk is read before the loop so the text check can inspect it. Whether
			// CRs are stripped is decided from this chunk alone (its first 4 KB) and kept for the
			// whole entry. An empty entry reads 0 bytes and counts as text.
			int amountRead = m_reader.Read(buffer, 0, buffer.Length);
			if ( m_convertLineEndings == true )
			{
				doStripCRs = !IsBinaryData(buffer, amountRead);
			}
			
			System.IO.StreamWriter lineWriter = null;
			if ( doStripCRs == true )
			{
				lineWriter = new System.IO.StreamWriter(output);
			}
		
			while (true)
			{
				if ( amountRead <= 0 )
				{
					// Done
					break;
				}
				
				if ( doStripCRs == true )
				{
					// Rewrite each line with the writer's newline.
					int start = 0;
					for( int i = 0; i < amountRead; i++)
					{
						if (buffer[i] == 0x0a /*'\n'*/ )
						{
							// LF and CR LF both end a line, and the CR before the LF is dropped.
							// Example: the bytes "ab\r\ncd" write "ab" plus the writer's newline,
							// and "cd" is written without one.
							int end = ( i > start && buffer[i - 1] == 0x0d /*'\r'*/ ) ? i - 1 : i;
							string temp = System.Text.Encoding.ASCII.GetString(buffer, start, end - start);
							lineWriter.WriteLine(temp);
							start = i + 1;
						}
					}
					if ( start < amountRead )
					{
						lineWriter.Write(System.Text.Encoding.ASCII.GetString(buffer, start, amountRead - start));
					}
				}
				else
				{
					// Write it out raw.
					output.Write(buffer, 0, amountRead);
				}
				amountRead = m_reader.Read(buffer, 0, buffer.Length);
			}
	
			// Close it out.
			if ( true == doStripCRs)
			{
				// Closing the StreamWriter also closes output, so only one of the two is closed.
				lineWriter.Close();
			}
			else
			{
				output.Close();
			}
		}
	}

	/// <summary>
	/// This method writes one entry to the output stream.
	/// </summary>
	/// <param name="entry">ArchiveEntry This is the entry to write.</param>
	/// <param name="recursive">bool True to track progress and to write the children of directory entries.</param>
	public void WriteEntry( ArchiveEntry entry, bool recursive)
	{
		if ( entry == null )
		{
			throw new System.ArgumentNullException(ResourceStrings.GetString(551095240));
		}
		
		if ( disposed == true )
		{
			throw new System.ObjectDisposedException(ResourceStrings.GetString(551094841));
		}
		
		try
		{
			if ( recursive )
			{
				// Begin is paired with End in the finally block, so End runs even when writing
				// throws. Both run only for recursive calls, once per top-level entry; children
				// written by recursion go through WriteEntryCore and call neither.
				ProgressTracker.Begin( entry.GetSize(), entry.GetOwner(), entry.GetFlags(), entry.GetComment() );
			}
			WriteEntryCore(entry, recursive);
		}
		finally
		{
			if ( recursive )
			{
				ProgressTracker.End();
			}
		}
	}

	/// <summary>
	/// This method does the operation of copying the data of the entry's source file
	/// into the output stream.
	/// </summary>
	/// <param name="entry">ArchiveEntry The entry that's being written.</param>
	/// <param name="recursive">bool True to write the children of directory entries.</param>
	private void WriteEntryCore( ArchiveEntry entry, bool recursive)
	{
		string tempFile = null;
		string fileName = entry.GetSourcePath();
		
		// Make a new entry for the output stream.
		ArchiveEntry outEntry = (ArchiveEntry) entry.Clone();
		
		// Overrides go into the clone and apply to every entry this call writes, including
		// children reached by recursion.
		if ( m_hasOverride == true )
		{
			outEntry.SetFlags( m_overrideFlags );
			outEntry.SetComment( m_overrideComment );
			outEntry.SetSize( m_overrideSize );
			outEntry.SetOwner( m_overrideName );
		}
		
		OnProgress(outEntry, null);

		// Check to see if it's a text file.
		if ( true == m_convertLineEndings && false == outEntry.IsDirectory() && false == IsBinaryFile(fileName) )
		{
			// Reached only for a file entry whose source looks like text; directories have no data
			// to convert.
			tempFile = System.IO.Path.GetTempFileName();
			
			using ( StreamReader sr = System.IO.File.OpenText(fileName) )
			{
				using ( Stream sw = System.IO.File.Create( tempFile ) )
				{
					while (true)
					{
						// ReadLine accepts LF, CR LF or a lone CR, and each line is written back
						// with one LF, the last line included. Example: "a\r\nb" (4 bytes) becomes
						// "a\nb\n" (4 bytes). Encoding.ASCII writes '?' for any character outside
						// ASCII.
						string buffer = sr.ReadLine();
						if (buffer == null)
						{
							break;
						}
						
						// write well known newline for entry parsing.
						byte[] rawData = System.Text.Encoding.ASCII.GetBytes(buffer);
						sw.Write(rawData, 0, rawData.Length);
						sw.WriteByte( 0x0A );
					}
					
					sw.Flush();
				}
			}
			
			// The converted length can differ from the source length, so the entry size is reset
			// here. This also replaces any override size set above.
			outEntry.SetSize( new FileInfo( tempFile ).Length );
			fileName = tempFile;
		}
		
		// Check for a root stripping operation.
		{
			string rootStripped = null;
			
			if ( null != m_stripPrefix )
			{
				if ( outEntry.GetName().StartsWith( m_stripPrefix) )
				{
					// The +1 drops the separator after the prefix. Example: prefix "src" and name
					// "src/a.txt" give "a.txt"; a name equal to the prefix gives an empty name.
					rootStripped = outEntry.GetName().Substring(Math.Min(m_stripPrefix.Length + 1, outEntry.GetName().Length));
				}
			}
			
			if ( null != m_prependPath )
			{
				// Prepending always joins with a backslash. Example: prepend path "base" and
				// stripped name "a.txt" give base\a.txt. If nothing was stripped, the full name is
				// used.
				rootStripped = (null == rootStripped) ? m_prependPath + @"\" + outEntry.GetName() : m_prependPath + @"\" + rootStripped;
			}
			
			if ( null != rootStripped )
			{
				outEntry.SetName( rootStripped );
			}
		}
		
		// Start the entry in the output stream.
		m_writer.PutNextEntry( outEntry );
		// The header goes out before any data. Directories get no CloseEntry; files get one after
		// their data.
		if ( true == outEntry.IsDirectory()  )
		{
			// It's just a directory.  No need to write what doesn't exist..
			if ( recursive )
			{
				// Recurse into the directory.
				ArchiveEntry[] entries = outEntry.GetChildren();
				// Children are written straight after their directory, depth first, and each goes
				// through the same override, conversion and renaming steps.
				for (int i = 0; i < entries.Length; i++)
				{
					WriteEntryCore(entries[i], recursive);
				}
			}
		}
		else
		{
			using ( Stream sr = System.IO.File.OpenRead( fileName ) )
			{
				byte[] buffer = new byte[32*1024];
				while (true)
				{
					int amountRead = sr.Read(buffer, 0, buffer.Length);
					if (amountRead <= 0)
					{
						break;
					}
					
					// Write the data.
					m_writer.Write(buffer, 0, amountRead);
				}
			}
			
			// Clean up any temporary file we made.
			if ( null != tempFile && 0 < tempFile.Length )
			{
				// Deleted only after its data has been copied into the archive.
				File.Delete( tempFile );
			}
			
			// remember to clean up.
			m_writer.CloseEntry();
		}
	}

	/// <summary>
	/// This method cleans up the resources used by the instance.
	/// </summary>
	public void Dispose()
	{
		ReleaseResources(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// This method is the private implementation used by
	/// the public interface for this class.
	/// </summary>
	/// <param name="disposing">bool</param>
	private void ReleaseResources( bool disposing)
	{
		// disposed is set before the streams are closed, so Close, Finish, Dispose and the
		// finalizer can each run any number of times and only the first call does work.
		if ( false == disposed )
		{
			disposed = true;
			// The finalizer passes false and touches no streams, since those objects may already
			// have been finalized.
			if ( disposing )
			{
				// Clean up the output stream.
				if ( null != m_writer )
				{
					m_writer.Flush();
					m_writer.Close();
				}
				
				if ( null!= m_reader )
				{
					m_reader.Close();
				}
			}
		}
	}
	
	/// <summary>
	/// This method is the user callable interface for
	/// clearing resources in this class.
	/// </summary>
	public void Close()
	{
		ReleaseResources(true);
	}

	/// This method is the standard Finalizer (or destructor) for
	/// the class.
	~ArchiveProcessor()
	{
		ReleaseResources(false);
	}

	/// <summary>
	/// This method tells whether a path, once resolved, lies within a folder or is the folder itself.
	/// </summary>
	/// <param name="folder">string The folder; empty means the current directory.</param>
	/// <param name="path">string The path to test.</param>
	/// <returns>bool True if the path lies within the folder.</returns>
	private static bool IsInsideFolder( string folder, string path)
	{
		// A null or empty folder means the current directory. Both paths go through GetFullPath,
		// so ".." segments are applied before comparing.
		string root = System.IO.Path.GetFullPath( string.IsNullOrEmpty(folder) ? "." : folder );
		string full = System.IO.Path.GetFullPath( path );
		// Trailing separators are trimmed so that C:\out\ and C:\out compare equal.
		string trimmedRoot = root.TrimEnd( System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar );
		if ( string.Equals( full.TrimEnd( System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar ), trimmedRoot, StringComparison.OrdinalIgnoreCase ) )
		{
			return true;
		}
		// The separator is appended so that a sibling such as C:\outside is not taken as inside
		// C:\out. The comparison ignores case.
		return full.StartsWith( trimmedRoot + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase );
	}

	/// <summary>
	/// This procedure takes a path and creates the full heirarchy required
	/// to insure that it is a valid part of the filesystem path.
	/// </summary>
	/// <param name="path">string This is a folder path to confirm.</param>
	private static void EnsureDirectory( string path)
	{
		if ( false == System.IO.Directory.Exists( path))
		{
			try
			{
				System.IO.Directory.CreateDirectory( path);
			}
			catch( System.Exception ex)
			{
				// Any failure, including an invalid path, is rethrown as ArchiveException with the
				// original as the inner exception.
				throw new ArchiveException( ResourceStrings.GetString(551095226) + path + ResourceStrings.GetString(551095175) + ex.Message, ex);
			}
		}
	}

	/// <summary>
	/// This method reads the start of a file to see if it contains any binary data.  A file
	/// counts as binary when a control character other than backspace through carriage return,
	/// or a 0xFF byte, is found.
	/// </summary>
	/// <param name="path">string Path to the file to read.</param>
	/// <returns></returns>
	private static bool IsBinaryFile( string path)
	{
		using (System.IO.FileStream stream = System.IO.File.OpenRead(path))
		{
			// At most 4 KB is read. An empty file gives a zero-length buffer, which counts as
			// text.
			int amountToRead = Math.Min(4 * 1024, (int)stream.Length);
			byte[] buffer = new byte[amountToRead];
			return IsBinaryData(buffer, stream.Read(buffer, 0, amountToRead));
		}
	}

	/// <summary>
	/// This method tells whether the first 4 KB of the data read hold any binary data, by the rule of IsBinaryFile.
	/// </summary>
	/// <param name="buffer">byte[] The data.</param>
	/// <param name="totalRead">int How many bytes of the buffer were read.</param>
	/// <returns></returns>
	private static bool IsBinaryData( byte[] buffer, int totalRead)
	{
		// A zero or negative count checks nothing and returns false.
		for (int i = 0; i < Math.Min(4 * 1024, totalRead); i++)
		{
			byte sample = buffer[i];
			// Bytes 0x08 through 0x0D (backspace, tab, LF, VT, FF, CR) pass, as do bytes from 0x20
			// upward except 0xFF. Example: a tab is text, while 0x00 or 0x1B makes the data
			// binary.
			if ( sample < 0x08 || ( sample > 0x0D && sample < 0x20 ) || sample == 0xFF)
			{
				return true;
			}
		}
		
		return false;
	}
}
