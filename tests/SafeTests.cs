/*
 * Tests the main window's safe through its private handlers: files and folders dropped on the form
 * are encrypted into the safe folder and listed, list rows decrypt back to the bytes that were
 * dropped, failures show an error message, and the delete menu removes both the row and the
 * encrypted file. Each test starts the form with a password, acts on it through Drop, Call and
 * Decrypt, and answers any dialogs in order through a Dialogs scope that also records the messages
 * shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Encrypting what is dropped on the main window, decrypting what is dragged out of its list, and deleting from it.
/// </summary>
public sealed class SafeTests : ProgramTest
{
    /// <summary>
    /// Shared payload of 300000 bytes, large enough that encryption handles more than a trivial
    /// amount of data.
    /// </summary>
    private readonly byte[] data = new byte[300000];

    public SafeTests()
    {
        // A fixed seed gives the same bytes on every run, so a failure can be reproduced.
        new Random(7).NextBytes(data);
        // Builds a folder two levels deep so that a dropped folder has to be encrypted
        // recursively, with nested.bin in the innermost level.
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
            // With deleting the original left at its default, each dropped item leaves the drop
            // folder, so it ends up empty.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Folder, "drop")));
            // Every file anywhere in the safe, including those under the encrypted folder, has to
            // carry the encrypted extension.
            Assert.All(Directory.GetFiles(SafeFolder("secret"), "*", SearchOption.AllDirectories), file => Assert.EndsWith(CryptoHelper.EncryptedExtension, file));
            Assert.Equal(data, Decrypt(form, items[0]));
            // Decrypting the folder row writes its whole tree out, and the next line finds
            // nested.bin below a folder named by a resource string.
            Decrypt(form, items[1]);
            Assert.Equal(data, File.ReadAllBytes(Directory.GetFiles(ResourceStrings.Get(551098292), "nested.bin", SearchOption.AllDirectories).Single()));
        }
    }

    [Fact]
    public void TwoDropsInQuickSuccessionBothDecryptToTheirOwnBytes()
    {
        // 20,000,000 bytes make the first encryption take long enough that the second drop arrives
        // while it is still running.
        byte[] big = new byte[20000000];
        new Random(8).NextBytes(big);
        File.WriteAllBytes("big.bin", big);
        File.WriteAllBytes("data.bin", data);
        using (MainForm form = Start("secret"))
        {
            // Turning off deleting the original keeps both source files in place while the
            // encryptions overlap.
            using (new Dialogs(Ok(dialog => ((CheckBox)dialog.Controls["chkDeleteOriginal"]).Checked = false)))
            {
                Call(form, "settingsButton_Click", form, null);
            }
            Drop(form, "big.bin");
            Drop(form, "data.bin");
            // Polls until every top-level file in the safe has the encrypted extension, so both
            // encryptions are finished before anything is decrypted.
            Wait(() => Directory.GetFiles(SafeFolder("secret")).All(file => file.EndsWith(CryptoHelper.EncryptedExtension)));
            ListView.ListViewItemCollection items = Get<ListView>(form, "fileList").Items;
            // Each row has to decrypt to its own payload, so mixed-up output from the overlapping
            // jobs would fail here.
            Assert.Equal(big, Decrypt(form, items[0]));
            Assert.Equal(data, Decrypt(form, items[1]));
        }
    }

    [Fact]
    public void FailedEncryptionIsReportedAndKeepsTheOriginal()
    {
        File.WriteAllBytes("data.bin", data);
        using (MainForm form = Start("secret"))
        using (Dialogs dialogs = new Dialogs())
        {
            // A directory already sitting at a name built from data.bin, a resource string and the
            // encrypted extension is created before the drop, and the test expects the encryption
            // to fail.
            Directory.CreateDirectory(Path.Combine(SafeFolder("secret"), "data.bin" + ResourceStrings.Get(551098303) + CryptoHelper.EncryptedExtension));
            // The drop waits for the encryption, whose error message is closed by this thread's dialogs.
            Thread drop = new Thread(() => Drop(form, "data.bin")) { IsBackground = true };
            drop.Start();
            Wait(() => !drop.IsAlive);
            // Exactly one message is shown, and it starts with the error text from the resources.
            Assert.StartsWith(ResourceStrings.Get(551098246), Assert.Single(dialogs.Messages));
            // After the failure the source file still holds all of its original bytes.
            Assert.Equal(data, File.ReadAllBytes("data.bin"));
        }
    }

    [Fact]
    public void DecryptingIntoABlockedPathAChangedFileOrWithAKeyFromTheFolderNameIsReportedAsAnError()
    {
        File.WriteAllBytes("data.bin", data);
        using (MainForm form = Start("secret"))
        using (Dialogs dialogs = new Dialogs())
        {
            Drop(form, "data.bin");
            string encrypted = Get<ListView>(form, "fileList").Items[0].Tag.ToString();
            // The decryption target is made up of the encrypted file's folder, a resource string
            // and the name without its extension; a directory put there blocks the first
            // decryption.
            string blocked = Path.GetDirectoryName(encrypted) + ResourceStrings.Get(551106647) + Path.GetFileNameWithoutExtension(encrypted);
            Directory.CreateDirectory(blocked);
            Decrypt(form, encrypted);
            Directory.Delete(blocked);
            byte[] bytes = File.ReadAllBytes(encrypted);
            // Flipping the low bit of the middle byte changes the encrypted file, so the second
            // decryption has to be rejected.
            bytes[bytes.Length / 2] ^= 1;
            File.WriteAllBytes(encrypted, bytes);
            Decrypt(form, encrypted);
            // Flipping the same bit again restores the file, so only the wrong key can make the
            // third decryption fail.
            bytes[bytes.Length / 2] ^= 1;
            File.WriteAllBytes(encrypted, bytes);
            // Replacing safeKey with the safe folder's own name makes the last decryption use that
            // name as the key.
            Set(form, "safeKey", Path.GetFileName(SafeFolder("secret")));
            Decrypt(form, encrypted);
            // Each of the three failures is reported once, with the same error prefix.
            Assert.Equal(3, dialogs.Messages.Count);
            Assert.All(dialogs.Messages, message => Assert.StartsWith(ResourceStrings.Get(551098246), message));
        }
    }

    [Fact]
    public void DeleteRemovesTheSelectedFileAndRowAndAsksForASelection()
    {
        using (MainForm form = Start("secret"))
        using (Dialogs dialogs = new Dialogs())
        {
            // Calling delete before any row is selected only produces the no-selection message.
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
