/*
 * A form with a title label and three buttons, all built in InitializeComponent; clicking
 * btnPassword replaces the title label's text with titleMessage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class MainForm2 : Form
{
	private System.ComponentModel.IContainer components;

	private Button btnPassword;

	private Button btnArchiveFolder;

	private Button btnCreateLogin;

	private Label lblTitle;

	/// <summary>
	/// Shown in lblTitle only after btnPassword is clicked; until then the label keeps the text set
	/// in InitializeComponent.
	/// </summary>
	string titleMessage = "Select file and enter Archive Name. Enter a valid file, cancel.";

	public MainForm2()
	{
		InitializeComponent();
	}

	private void MainForm2_Load(object s, EventArgs e)
	{
		MessageBox.Show("WIP");
	}

	private void btnPassword_Click(object s, EventArgs e)
	{
		lblTitle.Text = titleMessage;
	}

	private void btnArchiveFolder_Click(object s, EventArgs e)
	{
		MessageBox.Show("WIP");
	}

	private void btnCreateLogin_Click(object s, EventArgs e)
	{

	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.btnPassword = new System.Windows.Forms.Button();
		this.btnArchiveFolder = new System.Windows.Forms.Button();
		this.btnCreateLogin = new System.Windows.Forms.Button();
		this.lblTitle = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// btnPassword
		// 
		this.btnPassword.Location = new System.Drawing.Point(77, 54);
		this.btnPassword.Name = "btnPassword";
		this.btnPassword.Size = new System.Drawing.Size(75, 23);
		this.btnPassword.TabIndex = 0;
		this.btnPassword.Text = "btnPassword";
		this.btnPassword.UseVisualStyleBackColor = true;
		this.btnPassword.Click += new System.EventHandler(btnPassword_Click);
		// 
		// btnArchiveFolder
		// 
		this.btnArchiveFolder.Location = new System.Drawing.Point(77, 117);
		this.btnArchiveFolder.Name = "btnArchiveFolder";
		this.btnArchiveFolder.Size = new System.Drawing.Size(75, 23);
		this.btnArchiveFolder.TabIndex = 1;
		this.btnArchiveFolder.Text = "btnArchiveFolder";
		this.btnArchiveFolder.UseVisualStyleBackColor = true;
		this.btnArchiveFolder.Click += new System.EventHandler(btnArchiveFolder_Click);
		// 
		// btnCreateLogin
		// 
		this.btnCreateLogin.Location = new System.Drawing.Point(77, 187);
		this.btnCreateLogin.Name = "btnCreateLogin";
		this.btnCreateLogin.Size = new System.Drawing.Size(75, 23);
		this.btnCreateLogin.TabIndex = 2;
		this.btnCreateLogin.Text = "btnCreateLogin";
		this.btnCreateLogin.UseVisualStyleBackColor = true;
		this.btnCreateLogin.Click += new System.EventHandler(btnCreateLogin_Click);
		// 
		// lblTitle
		// 
		this.lblTitle.AutoSize = true;
		this.lblTitle.Location = new System.Drawing.Point(77, 13);
		this.lblTitle.Name = "label1";
		this.lblTitle.Size = new System.Drawing.Size(41, 12);
		this.lblTitle.TabIndex = 3;
		this.lblTitle.Text = "label1";
		// 
		// FormMain
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(284, 262);
		this.Controls.Add(this.lblTitle);
		this.Controls.Add(this.btnCreateLogin);
		this.Controls.Add(this.btnArchiveFolder);
		this.Controls.Add(this.btnPassword);
		this.Name = "FormMain";
		this.Text = "FormMain";
		this.Load += new System.EventHandler(this.MainForm2_Load);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
