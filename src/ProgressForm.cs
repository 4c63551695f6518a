using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Exports the safe's files into an archive, showing each entry as it is written, and closes when done.
/// </summary>
public sealed class ProgressForm : Form
{
    public string SourceFolder;
    public string TargetName;
    private ListBox entryList;

    public ProgressForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Writes each file of SourceFolder into the archive TargetName, under a folder named like the archive.
    /// </summary>
    public void Start()
    {
        using (ArchiveProcessor processor = ArchiveProcessor.OpenWriter(File.Create(this.TargetName)))
        {
            processor.AddProgressHandler(this.ShowEntry);
            processor.SetStripPrefix(this.SourceFolder);
            processor.SetPrependPath(Path.GetFileNameWithoutExtension(this.TargetName));
            foreach (string file in Directory.GetFiles(this.SourceFolder))
            {
                processor.WriteEntry(ArchiveEntry.FromPath(file), false);
            }
        }
        this.Close();
    }

    private void ShowEntry(ArchiveProcessor processor, ArchiveEntry entry, string message)
    {
        this.entryList.Items.Add(entry.GetName());
        this.entryList.Update();
    }

    private void InitializeComponent()
    {
        this.entryList = new ListBox();
        this.entryList.Dock = DockStyle.Fill;
        this.entryList.Name = "entryList";
        this.ClientSize = new Size(284, 160);
        this.Controls.Add(this.entryList);
        this.Name = "ProgressForm";
        this.Text = "Export";
    }
}
