/*
 * A password dialog that checks typed text against a value stored in a file under a hidden config
 * folder, or stores it when that file is empty. Load creates the folder and seeds the file from
 * the install directory on first use, gives the file's owner full control on Windows NT, and picks
 * the prompt. The Set button requires two equal, nonempty entries, then hashes the trimmed text
 * and either accepts it, writes it, or reports a wrong password. Callers read Accepted,
 * IsNewPassword, Password and Key once the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

public sealed class SourceDialog : Form
{
	private Label label1;

	private Label label2;

	private TextBox tboxPassword;

	private TextBox tboxPasswordAgain;

	private Label label3;

	private Button btnSetPassword;

	/// <summary>
	/// Holds the hash, not the typed text, once Set accepts it; stays empty otherwise.
	/// </summary>
	public string Password = string.Empty;

	public string Key = string.Empty; // what the files' key is made from; unlike Password, it isn't kept on disk.

	string hashFilePath;

	/// <summary>
	/// DialogResult cannot show acceptance, because SourceDialog_FormClosing sets it to OK on every
	/// close; this flag does.
	/// </summary>
	public bool Accepted;

	/// <summary>
	/// True only when the hash was just written into an empty file; false when it matched a stored
	/// value.
	/// </summary>
	public bool IsNewPassword;

	string language;

	private System.ComponentModel.IContainer components;
	private PictureBox pictureBox1;

	ConfigData config;

	public SourceDialog()
	{
		InitializeComponent(); // do initialize (before processing below)

		config = new ConfigData();
		language = config.GetLanguage();
	}

	private void SourceDialog_Load( object s, EventArgs e )
	{
		string folderPath = ResourceStrings.GetString(551104204) + Path.DirectorySeparatorChar + ".config";
		string origFilePath = AppDataLocator.GetInstallDirectory() + Path.DirectorySeparatorChar + "pj.bmp"; // the original path with the data.
		// This copy is the one read and written later; the install-directory file only seeds it
		// when the folder is first created.
		hashFilePath = folderPath + Path.DirectorySeparatorChar + "pj.bmp";
		if( Directory.Exists( folderPath ) == false )
		{
			Directory.CreateDirectory( folderPath ); // Create the directory.

			DirectoryInfo di = new DirectoryInfo(folderPath);
			di.Attributes = FileAttributes.Hidden;

			File.Copy( origFilePath, hashFilePath);
		}

		if( Environment.OSVersion.Platform == PlatformID.Win32NT ) // file access control is Windows only
		{
			FileInfo hashFile = new FileInfo(hashFilePath);
			System.Security.AccessControl.FileSecurity fSec = hashFile.GetAccessControl();
			NTAccount account = (NTAccount) fSec.GetOwner(typeof(NTAccount));

			fSec.AddAccessRule(new FileSystemAccessRule(account.Value, FileSystemRights.FullControl, AccessControlType.Allow));

			hashFile.SetAccessControl(fSec);
		}

		// A nonzero length picks the enter prompt; Set uses the same length test to tell a new
		// file from a wrong entry.
		long fileLength = PasswordStore.GetFileLength(hashFilePath);
		if( fileLength > 0 )
		{
			label3.Text = LocalizedText.GetText( config.EnterPasswordText, language ); // I know the password is already there.
		}
		else
		{
			label3.Text = LocalizedText.GetText( config.CreatePasswordText, language ); // create a password since it's a new file.
		}
	}

	private void btnSetPassword_Click( object s, EventArgs e )
	{
		// Confirm the data.
		if( tboxPassword.Text == null || tboxPassword.Text == string.Empty )
		{
			MessageBox.Show( LocalizedText.GetText( config.EnterPasswordText, language ) );
			return;
		}

		if( tboxPasswordAgain.Text == null || tboxPasswordAgain.Text == string.Empty )
		{
			MessageBox.Show( LocalizedText.GetText( config.ConfirmPasswordText, language ) );
			return;
		}

		if( tboxPassword.Text != tboxPasswordAgain.Text )
		{
			MessageBox.Show( LocalizedText.GetText( config.PasswordMismatchText, language ) );
			return;
		}

		// set the password.
		string password = tboxPassword.Text.Trim();
		// Key keeps the trimmed plain text, while the local is replaced by its hash on the next
		// line.
		Key = password;
		password = HashCalculator.ComputeHash( TextHasher.ComputeMd5Hex(password));
		// Verify is tried first, so a file that already holds a matching value is never rewritten.
		if( PasswordStore.Verify(hashFilePath, password))
		{
			// It was loaded before and it was correct, so I won't force reencryption.
			IsNewPassword = false;
			Accepted = true;
			Password = password;
			DialogResult = DialogResult.OK;
			Close();
			return;
		}

		// A 0 length file means it's a new file.
		if( PasswordStore.GetFileLength(hashFilePath) == 0 )
		{
			// A zero-length file has never held a value, so the hash is stored and reported as
			// new.
			PasswordStore.WritePassword( hashFilePath, password);
			IsNewPassword = true;
			Accepted = true;
			Password = password;
			DialogResult = DialogResult.OK;
			Close();			
		}
		else // it had to be something else.
		{
			Accepted = false;
			MessageBox.Show( LocalizedText.GetText( config.WrongPasswordText, language ) );
		}

	}

	private void SourceDialog_FormClosing( object s, FormClosingEventArgs e )
	{
		// Runs on every close, including the window's close button, so a caller sees OK even when
		// nothing was accepted.
		DialogResult = DialogResult.OK;
	}

	protected override void Dispose( bool disposing )
	{
		if( disposing && (components != null) )
		{
			components.Dispose();
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceDialog));
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.tboxPassword = new System.Windows.Forms.TextBox();
		this.tboxPasswordAgain = new System.Windows.Forms.TextBox();
		this.label3 = new System.Windows.Forms.Label();
		this.btnSetPassword = new System.Windows.Forms.Button();
		this.pictureBox1 = new System.Windows.Forms.PictureBox();
		((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
		this.SuspendLayout();
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(78, 12);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(53, 12);
		this.label1.TabIndex = 0;
		this.label1.Text = "Password";
		// 
		// label2
		// 
		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point(78, 39);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(101, 12);
		this.label2.TabIndex = 1;
		this.label2.Text = "Password Again";
		// 
		// tboxPassword
		// 
		this.tboxPassword.Location = new System.Drawing.Point(185, 12);
		this.tboxPassword.Name = "tboxPassword";
		this.tboxPassword.PasswordChar = '*';
		this.tboxPassword.Size = new System.Drawing.Size(132, 21);
		this.tboxPassword.TabIndex = 2;
		// 
		// tboxPasswordAgain
		// 
		this.tboxPasswordAgain.Location = new System.Drawing.Point(185, 39);
		this.tboxPasswordAgain.Name = "tboxPasswordAgain";
		this.tboxPasswordAgain.PasswordChar = '*';
		this.tboxPasswordAgain.Size = new System.Drawing.Size(132, 21);
		this.tboxPasswordAgain.TabIndex = 3;
		// 
		// label3
		// 
		this.label3.AutoSize = true;
		this.label3.Location = new System.Drawing.Point(12, 93);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(47, 12);
		this.label3.TabIndex = 4;
		this.label3.Text = "**STATUS";
		// 
		// btnSetPassword
		// 
		this.btnSetPassword.Location = new System.Drawing.Point(163, 66);
		this.btnSetPassword.Name = "btnPassword";
		this.btnSetPassword.Size = new System.Drawing.Size(75, 23);
		this.btnSetPassword.TabIndex = 5;
		this.btnSetPassword.Text = "Set";
		this.btnSetPassword.UseVisualStyleBackColor = true;
		this.btnSetPassword.Click += new System.EventHandler(this.btnSetPassword_Click);
		// 
		// pictureBox1
		// 
		this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
		this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
		this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
		this.pictureBox1.Location = new System.Drawing.Point(12, 3);
		this.pictureBox1.Name = "pictureBox1";
		this.pictureBox1.Size = new System.Drawing.Size(59, 62);
		this.pictureBox1.TabIndex = 6;
		this.pictureBox1.TabStop = false;
		// 
		// FormPassword
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(359, 107);
		this.Controls.Add(this.pictureBox1);
		this.Controls.Add(this.btnSetPassword);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.tboxPasswordAgain);
		this.Controls.Add(this.tboxPassword);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "FormPassword";
		this.Text = "Set Password";
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SourceDialog_FormClosing);
		this.Load += new System.EventHandler(this.SourceDialog_Load);
		((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
