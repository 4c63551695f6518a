/*
 * A dialog with two labelled text boxes, account and code, whose text the caller reads through
 * AccountId and Code once the dialog closes. Its OK and Cancel buttons come from AddButtons in the
 * base form.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for the account and the registration code.
/// </summary>
public sealed class AccountDialog : OkCancelForm
{
    private TextBox tboxAccountId;
    private TextBox tboxCode;

    public AccountDialog()
    {
        InitializeComponent();
    }

    public string AccountId
    {
        get { return this.tboxAccountId.Text; }
    }

    public string Code
    {
        get { return this.tboxCode.Text; }
    }

    /// <summary>
    /// The label sits 3 pixels below the box's top so its text lines up with the box. The box is
    /// named "tbox" plus the caption, giving "tboxAccount" and "tboxCode".
    /// </summary>
    private TextBox AddField(string caption, int top)
    {
        Label label = new Label();
        label.AutoSize = true;
        label.Location = new Point(12, top + 3);
        label.Text = caption;
        TextBox textBox = new TextBox();
        textBox.Location = new Point(96, top);
        textBox.Name = "tbox" + caption;
        textBox.Size = new Size(176, 21);
        this.Controls.Add(label);
        this.Controls.Add(textBox);
        return textBox;
    }

    private void InitializeComponent()
    {
        this.tboxAccountId = AddField("Account", 12);
        this.tboxCode = AddField("Code", 39);
        AddButtons(70);
        this.Name = "AccountDialog";
        this.Text = "Register";
    }
}
