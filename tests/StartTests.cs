/*
 * Tests start-up and the main window's account actions: the password dialog for a new or existing
 * safe, closing it, the start counter file, the trial limit, registration and the settings dialog,
 * plus the load message and button of the second form. Dialog handlers are consumed in the order
 * the dialogs open, and Messages collects every message box text shown.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The password dialog, the safe folder, the start counter, the trial rule, registration and settings.
/// </summary>
public sealed class StartTests : ProgramTest
{
    [Fact]
    public void FirstStartAsksTwiceForANewPasswordAndOpensANewSafe()
    {
        // The first pair is empty and the second pair does not match, so only the third pair opens
        // the safe; each rejected pair produces one message.
        using (Dialogs dialogs = new Dialogs(Password("", ""), Password("one", "two"), Password("secret", "secret")))
        using (MainForm form = Start(dialogs))
        {
            Assert.Equal(new[] { "EnterPasswordText", "PasswordMismatchText" }, dialogs.Messages);
            Assert.True(Directory.Exists(SafeFolder("secret")));
            Assert.Empty(Get<ListView>(form, "fileList").Items);
            // The counter file holds the number of starts as text, here 1 after the first start.
            Assert.Equal("1", File.ReadAllText(CounterPath));
        }
    }

    [Fact]
    public void ClosingThePasswordDialogEndsTheProgram()
    {
        using (Dialogs dialogs = new Dialogs(dialog => dialog.Close()))
        using (MainForm form = Start(dialogs))
        {
            // Closing the password dialog does not end the program immediately; it enables
            // closeTimer.
            Assert.True(Get<Timer>(form, "closeTimer").Enabled);
        }
    }

    [Fact]
    public void LaterStartRefusesAWrongPasswordAndListsTheSameSafe()
    {
        Start("secret").Dispose();
        // A file with the encrypted extension is added, and it appears in the list under the name
        // with that extension removed.
        File.WriteAllText(Path.Combine(SafeFolder("secret"), "kept.txt" + CryptoHelper.EncryptedExtension), "x");
        using (Dialogs dialogs = new Dialogs(Password("wrong", "wrong"), Password("secret", "secret")))
        using (MainForm form = Start(dialogs))
        {
            Assert.Equal(new[] { "WrongPasswordText" }, dialogs.Messages);
            Assert.Equal("kept.txt", Get<ListView>(form, "fileList").Items[0].Text);
            Assert.Equal("2", File.ReadAllText(CounterPath));
        }
    }

    [Fact]
    public void TrialEndsAfterTwentyStartsWithMoreThanAMillionBytesInTheSafe()
    {
        Start("secret").Dispose();
        // The counter is set to 21 and the next start raises it to 22, so the count of starts is
        // above twenty.
        File.WriteAllText(CounterPath, "21");
        // 1000001 bytes is one byte over a million, the smallest safe size that still ends the
        // trial.
        File.WriteAllBytes(Path.Combine(SafeFolder("secret"), "big" + CryptoHelper.EncryptedExtension), new byte[1000001]);
        using (MainForm form = Start("secret"))
        {
            Assert.Equal("TrialExpiredText", Get<Label>(form, "statusLabel").Text);
            Assert.False(Get<bool>(form, "unlocked"));
            Assert.Equal("22", File.ReadAllText(CounterPath));
        }
    }

    [Fact]
    public void WrongRegistrationCodeLeavesTheProgramUnregisteredAfterARestart()
    {
        using (MainForm form = Start("secret"))
        using (new Dialogs(Ok(dialog => { dialog.Controls["tboxAccount"].Text = "someone"; dialog.Controls["tboxCode"].Text = "wrong"; })))
        {
            Call(form, "registerButton_Click", form, null);
            // The account name entered is kept in accountId even though the code is wrong.
            Assert.Equal("someone", Get<string>(form, "accountId"));
        }
        Start("secret").Dispose();
        // After a restart no registration file exists next to the counter file, and the counter
        // shows two starts.
        Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(CounterPath), "RegisteredFileName")));
        Assert.Equal("2", File.ReadAllText(CounterPath));
    }

    [Fact]
    public void SettingsTurnDeletingTheOriginalOffAndOn()
    {
        using (MainForm form = Start("secret"))
        {
            // Setting false and then true checks that the dialog can turn the option both off and
            // on.
            foreach (bool value in new[] { false, true })
            {
                using (new Dialogs(Ok(dialog => ((CheckBox)dialog.Controls["chkDeleteOriginal"]).Checked = value)))
                {
                    Call(form, "settingsButton_Click", form, null);
                }
                Assert.Equal(value, Get<bool>(form, "deleteOriginal"));
            }
        }
    }

    [Fact]
    public void MainForm2ShowsItsMessageOnLoadAndPutsTheTitleMessageInItsLabel()
    {
        using (Dialogs dialogs = new Dialogs())
        using (MainForm2 form = new MainForm2())
        {
            form.Show();
            // Showing MainForm2 produces the WIP message as soon as it loads.
            Assert.Equal(new[] { "WIP" }, dialogs.Messages);
            ((Button)form.Controls["btnPassword"]).PerformClick();
            Assert.Equal(Get<string>(form, "titleMessage"), form.Controls["label1"].Text);
        }
    }
}
