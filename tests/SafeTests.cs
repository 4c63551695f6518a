using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Encrypting what is dropped on the main window, decrypting what is dragged out of its list, and deleting from it.
/// </summary>
public sealed class SafeTests : ProgramTest
{
    private readonly byte[] data = new byte[300000];

    public SafeTests()
    {
        new Random(7).NextBytes(data);
        Directory.CreateDirectory(Path.Combine(Folder, "drop", "folder", "inner"));
        File.WriteAllBytes(Path.Combine(Folder, "drop", "data.bin"), data);
        File.WriteAllBytes(Path.Combine(Folder, "drop", "folder", "inner", "nested.bin"), data);
    }

    [Fact]
    public void DroppedFileAndFolderAreEncryptedListedAndDecryptToTheSameBytes()
    {
        using (MainForm form = Start("secret"))
        {
            Drop(form, Path.Combine(Folder, "drop", "data.bin"));
            Drop(form, Path.Combine(Folder, "drop", "folder"));
            ListView.ListViewItemCollection items = Get<ListView>(form, "fileList").Items;
            Assert.Equal(new[] { "data.bin", "folder" }, items.Cast<ListViewItem>().Select(item => item.Text));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Folder, "drop")));
            Assert.All(Directory.GetFiles(SafeFolder("secret"), "*", SearchOption.AllDirectories), file => Assert.EndsWith(CryptoHelper.EncryptedExtension, file));
            Assert.Equal(data, Decrypt(form, items[0]));
            Decrypt(form, items[1]);
            Assert.Equal(data, File.ReadAllBytes(Directory.GetFiles(ResourceStrings.Get(551098292), "nested.bin", SearchOption.AllDirectories).Single()));
        }
    }

    [Fact]
    public void EncryptedFileChangedByOneByteIsReportedAsAnError()
    {
        using (MainForm form = Start("secret"))
        using (Dialogs dialogs = new Dialogs())
        {
            Drop(form, Path.Combine(Folder, "drop", "data.bin"));
            string encrypted = Get<ListView>(form, "fileList").Items[0].Tag.ToString();
            byte[] bytes = File.ReadAllBytes(encrypted);
            bytes[bytes.Length / 2] ^= 1;
            File.WriteAllBytes(encrypted, bytes);
            Decrypt(form, encrypted);
            Assert.StartsWith(ResourceStrings.Get(551098246), Assert.Single(dialogs.Messages));
        }
    }

    [Fact]
    public void DeleteRemovesTheSelectedFileAndRowAndAsksForASelection()
    {
        using (MainForm form = Start("secret"))
        using (Dialogs dialogs = new Dialogs())
        {
            Call(form, "deleteMenuItem_Click", form, null);
            Assert.Equal(new[] { "NoSelectionText" }, dialogs.Messages);
            Drop(form, Path.Combine(Folder, "drop", "data.bin"));
            ListView list = Get<ListView>(form, "fileList");
            string encrypted = list.Items[0].Tag.ToString();
            list.Items[0].Selected = true;
            Call(form, "deleteMenuItem_Click", form, null);
            Assert.Empty(list.Items);
            Assert.False(File.Exists(encrypted));
        }
    }
}
