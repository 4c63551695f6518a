/*
 * Writes small trees under "in" and checks, by listing and extracting them, how archives treat
 * names, line endings, owners, existing files and names leading out of the target folder.
 * ProgramTest gives each test a fresh folder, so relative paths land there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// ArchiveProcessor's own public calls, on archives written here.
/// </summary>
public sealed class ArchiveTests : ProgramTest
{
    /// <summary>
    /// Holds a zero byte, 255 and CR LF bytes, so any line-ending conversion of this file would
    /// change its bytes.
    /// </summary>
    private readonly byte[] binary = { 0, 1, 2, 255, 10, 13, 10 };

    public ArchiveTests()
    {
        Directory.CreateDirectory(Path.Combine("in", "folder", "inner"));
        File.WriteAllText(Path.Combine("in", "folder", "text.txt"), "a\r\nb\r\n");
        File.WriteAllBytes(Path.Combine("in", "folder", "inner", "binary.dat"), binary);
    }

    private static void Write(string archive, System.Action<ArchiveProcessor> set, ArchiveEntry entry)
    {
        using (ArchiveProcessor processor = ArchiveProcessor.OpenWriter(File.Create(archive)))
        {
            set(processor);
            processor.WriteEntry(entry, true);
        }
    }

    private static List<string> Read(string archive, System.Action<ArchiveProcessor> run)
    {
        List<string> reported = new List<string>();
        using (ArchiveProcessor processor = ArchiveProcessor.OpenReader(File.OpenRead(archive)))
        {
            // Notes the message, or when there is none, the entry's name, owner and comment joined
            // by spaces. The tests split and match on these parts.
            processor.AddProgressHandler((sender, entry, message) => reported.Add(message ?? entry.GetName() + " " + entry.GetOwner() + " " + entry.GetComment()));
            run(processor);
        }
        return reported;
    }

    [Fact]
    public void LineEndingsAreConvertedForTextOnlyAndNamesStripped()
    {
        // Stripping "in" leaves names starting at "folder", written with forward slashes.
        Write("a.tar", processor => { processor.SetConvertLineEndings(true); processor.SetStripPrefix("in"); }, ArchiveEntry.FromPath(Path.Combine("in", "folder")));
        List<string> names = Read("a.tar", processor => processor.ListEntries()).Select(line => line.Split(' ')[0]).ToList();
        Assert.Equal(new[] { "folder", "folder/inner", "folder/inner/binary.dat", "folder/text.txt" }, names.OrderBy(name => name, System.StringComparer.Ordinal));
        // Conversion is on when extracting too: the text file must come back with LF only, while
        // binary.dat keeps its bytes.
        Read("a.tar", processor => { processor.SetTextConversion(true); processor.ExtractTo("out"); });
        Assert.Equal("a\nb\n", File.ReadAllText(Path.Combine("out", "folder", "text.txt")));
        Assert.Equal(binary, File.ReadAllBytes(Path.Combine("out", "folder", "inner", "binary.dat")));
        // Stripping the whole "in/folder" prefix puts the folder's contents at the extraction
        // root.
        Write("b.tar", processor => processor.SetStripPrefix(Path.Combine("in", "folder")), ArchiveEntry.FromPath(Path.Combine("in", "folder")));
        Read("b.tar", processor => processor.ExtractTo("root"));
        Assert.Equal(binary, File.ReadAllBytes(Path.Combine("root", "inner", "binary.dat")));
    }

    [Fact]
    public void RecursiveWriteGivesTheFolderOwnerToItsContentsAndOverrideReplacesIt()
    {
        ArchiveEntry folder = ArchiveEntry.FromPath(Path.Combine("in", "folder"));
        // A recursive write must give this owner and comment to every listed entry, including
        // those inside the folder.
        folder.SetOwner("keeper");
        folder.SetComment("kept");
        Write("a.tar", processor => { }, folder);
        Assert.All(Read("a.tar", processor => processor.ListEntries()), line => Assert.EndsWith(" keeper kept", line));
        // The owner and comment given to SetOverride must replace the file's own.
        Write("b.tar", processor => processor.SetOverride(6, "other", 420, "note"), ArchiveEntry.FromPath(Path.Combine("in", "folder", "text.txt")));
        Assert.EndsWith(" other note", Assert.Single(Read("b.tar", processor => processor.ListEntries())));
    }

    [Fact]
    public void ExtractingKeepsExistingFilesWhenAskedAndRefusesEntriesOutsideTheFolder()
    {
        ArchiveEntry file = ArchiveEntry.FromPath(Path.Combine("in", "folder", "text.txt"));
        Write("a.tar", processor => processor.SetStripPrefix(Path.Combine("in", "folder")), file);
        Directory.CreateDirectory("out");
        File.WriteAllText(Path.Combine("out", "text.txt"), "old");
        // With overwrite set, the existing file must keep "old", and the last report must be
        // message 551094826.
        List<string> reported = Read("a.tar", processor => { processor.SetOverwrite(true); processor.ExtractTo("out"); });
        Assert.Equal(ResourceStrings.GetString(551094826), reported.Last());
        Assert.Equal("old", File.ReadAllText(Path.Combine("out", "text.txt")));
        // A name climbing out with "../" must make extraction throw ArchiveException.
        file.SetName("../text.txt");
        Write("b.tar", processor => { }, file);
        Assert.Throws<ArchiveException>(() => Read("b.tar", processor => processor.ExtractTo("out")));
        Assert.False(File.Exists(Path.Combine("in", "text.txt")));
    }
}
