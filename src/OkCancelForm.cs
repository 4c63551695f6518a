/*
 * Gives derived dialogs one call that adds OK and Cancel at a chosen height and fixes the form's
 * size, border and position.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A small fixed dialog with OK and Cancel buttons under its own controls.
/// </summary>
public class OkCancelForm : Form
{
    /// <summary>
    /// Call this after adding the other controls, since top must be below them. The client height
    /// is top + 35, so top 70 gives 105.
    /// </summary>
    protected void AddButtons(int top)
    {
        Button btnOK = new Button();
        btnOK.DialogResult = DialogResult.OK;
        btnOK.Location = new Point(116, top);
        btnOK.Name = "btnOK";
        btnOK.Text = "OK";
        Button btnCancel = new Button();
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Location = new Point(197, top);
        btnCancel.Name = "btnCancel";
        btnCancel.Text = "Cancel";
        // These let Enter and Escape press OK and Cancel. The buttons' DialogResult closes a modal
        // form with that result.
        this.AcceptButton = btnOK;
        this.CancelButton = btnCancel;
        this.ClientSize = new Size(284, top + 35);
        this.Controls.Add(btnOK);
        this.Controls.Add(btnCancel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterParent;
    }
}
