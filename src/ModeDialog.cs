/*
 * Two radio buttons choose export or import. Export starts checked, so ExportMode stays true
 * unless import is picked.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks whether the safe is exported to an archive or an archive is imported into it.
/// </summary>
public sealed class ModeDialog : OkCancelForm
{
    private RadioButton rbExport;
    private RadioButton rbImport;

    public ModeDialog()
    {
        InitializeComponent();
    }

    public bool ExportMode
    {
        get { return this.rbExport.Checked; }
    }

    private void InitializeComponent()
    {
        this.rbExport = new RadioButton();
        this.rbExport.AutoSize = true;
        this.rbExport.Checked = true;
        this.rbExport.Location = new Point(12, 12);
        this.rbExport.Name = "rbExport";
        this.rbExport.Text = "Export the safe to an archive";
        this.rbImport = new RadioButton();
        this.rbImport.AutoSize = true;
        this.rbImport.Location = new Point(12, 39);
        this.rbImport.Name = "rbImport";
        this.rbImport.Text = "Import an archive into the safe";
        this.Controls.Add(this.rbExport);
        this.Controls.Add(this.rbImport);
        AddButtons(70);
        this.Name = "ModeDialog";
        this.Text = "Transfer";
    }
}
