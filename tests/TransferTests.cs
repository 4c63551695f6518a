/*
 * Tests the transfer button, whose dialog selects export or import and then asks for an archive
 * path. An export of two dropped files is imported back into an emptied safe and decrypted, while
 * an empty safe refuses to export and a plain text file imports nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The transfer button: exporting the safe to an archive and importing one into it.
/// </summary>
public sealed class TransferTests : ProgramTest
{
    /// <summary>
    /// Returns a handler that checks the export or import radio button and confirms the transfer
    /// dialog.
    /// </summary>
    private static Action<Form> Mode(bool export)
    {
        return Ok(dialog => ((RadioButton)dialog.Controls[export ? "rbExport" : "rbImport"]).Checked = true);
    }

    [Fact]
    public void ExportedFilesComeBackByImportAndDecrypt()
    {
        string archive = Path.Combine(Folder, "backup.tar");
        using (MainForm form = Start("secret"))
        {
            foreach (string name in new[] { "one.txt", "two.txt" })
            {
                // Each file contains its own name, so its decrypted bytes can be compared with the
                // UTF-8 bytes of the row text.
                File.WriteAllText(name, name);
                Drop(form, name);
            }
            using (new Dialogs(Mode(true), FileName(archive)))
            {
                Call(form, "transferButton_Click", form, null);
            }
            Assert.True(File.Exists(archive));
            // Emptying the safe makes sure that the rows and files after the import come from the
            // archive alone.
            foreach (string file in Directory.GetFiles(SafeFolder("secret")))
            {
                File.Delete(file);
            }
            using (Dialogs dialogs = new Dialogs(Mode(false), FileName(archive)))
            {
                Call(form, "transferButton_Click", form, null);
                Assert.Equal(new[] { "ImportDoneText" }, dialogs.Messages);
            }
            ListView list = Get<ListView>(form, "fileList");
            // Sorted by name because the check does not depend on the order in which the import
            // lists the rows.
            Assert.Equal(new[] { "one.txt", "two.txt" }, list.Items.Cast<ListViewItem>().Select(item => item.Text).OrderBy(name => name));
            foreach (ListViewItem item in list.Items)
            {
                Assert.Equal(Encoding.UTF8.GetBytes(item.Text), Decrypt(form, item));
            }
        }
    }

    [Fact]
    public void EmptySafeIsNotExportedAndAFileThatIsNoArchiveImportsNothing()
    {
        File.WriteAllText("notes.txt", new string('x', 2000));
        using (MainForm form = Start("secret"))
        using (Dialogs dialogs = new Dialogs(Mode(true), Mode(false), FileName(Path.Combine(Folder, "notes.txt"))))
        {
            Call(form, "transferButton_Click", form, null);
            Call(form, "transferButton_Click", form, null);
            // Only the empty-safe message appears, so importing a file that is no archive shows
            // nothing at all.
            Assert.Equal(new[] { "EmptyFolderText" }, dialogs.Messages);
            Assert.Empty(Get<ListView>(form, "fileList").Items);
            Assert.Empty(Directory.GetDirectories(SafeFolder("secret")));
        }
    }
}
