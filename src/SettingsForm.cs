/*
 * One check box, which the caller sets and reads back through DeleteOriginal. The buttons sit at
 * 42, so the client area is 77 high.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Sets whether a dropped original is deleted once it is in the safe.
/// </summary>
public sealed class SettingsForm : OkCancelForm
{
    private CheckBox chkDeleteOriginal;

    public SettingsForm()
    {
        InitializeComponent();
    }

    public bool DeleteOriginal
    {
        get { return this.chkDeleteOriginal.Checked; }
        set { this.chkDeleteOriginal.Checked = value; }
    }

    private void InitializeComponent()
    {
        this.chkDeleteOriginal = new CheckBox();
        this.chkDeleteOriginal.AutoSize = true;
        this.chkDeleteOriginal.Location = new Point(12, 12);
        this.chkDeleteOriginal.Name = "chkDeleteOriginal";
        this.chkDeleteOriginal.Text = "Delete the original once it is in the safe";
        this.Controls.Add(this.chkDeleteOriginal);
        AddButtons(42);
        this.Name = "SettingsForm";
        this.Text = "Settings";
    }
}
