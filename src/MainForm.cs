/*
 * Keeps files in a hidden folder in encrypted form and shows them in a list. On load, a dialog
 * supplies a folder name and a key. Files dropped on the form are copied into that folder, then
 * encrypted on a background thread in randomly sized chunks; a SHA-512 digest of the plaintext is
 * stored in a header at the start of the file. Dragging a list item out first decrypts it on
 * another thread and checks that digest. The UI thread waits for each worker by polling the
 * encryptDone and decryptDone flags. A launch counter and a registration mark file control whether
 * dragging out is allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SFC;

public sealed class MainForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Full path of the folder that holds the encrypted files, set by OpenSafeFolder; the list,
    /// drop, export and import paths are all built from it.
    /// </summary>
    private string safeFolder;
    /// <summary>
    /// Key from ConfigData used with LocalizedText for every configured message and file name, and
    /// for the registration code check.
    /// </summary>
    private string textKey;
    private ConfigData config;
    /// <summary>
    /// When true, a dropped source is deleted once its encryption has finished without error;
    /// SettingsForm can change it.
    /// </summary>
    private bool deleteOriginal = true;
    private bool exportMode = true;
    /// <summary>
    /// Set true when a worker starts; EncryptWorker clears it only after the header is written, so
    /// a true value after encryptDone means the encryption threw.
    /// </summary>
    private bool working;
    /// <summary>
    /// Set by DecryptWorker in its finally block; fileList_ItemDrag clears it before starting the
    /// worker and polls it until it turns true.
    /// </summary>
    private bool decryptDone;
    private bool encryptDone;
    /// <summary>
    /// Gates fileList_ItemDrag; MainForm_Load clears it when the trial limits are exceeded and
    /// Register sets it again on a matching code.
    /// </summary>
    private bool unlocked = true;
    private string importFile = string.Empty;
    /// <summary>
    /// Key text taken from SourceDialog; StartEncrypt and StartDecrypt hash it to build each job's
    /// key.
    /// </summary>
    private string safeKey = string.Empty;
    private string accountId = string.Empty;
    private string accountCode = string.Empty;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ListView fileList;
    private System.Windows.Forms.ContextMenuStrip fileMenu;
    private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
    private System.Windows.Forms.ImageList fileImages;
    private System.Windows.Forms.Label statusLabel;
    private System.Windows.Forms.Label websiteCaptionLabel;
    private System.Windows.Forms.LinkLabel websiteLink;
    private System.Windows.Forms.Button settingsButton;
    private System.Windows.Forms.Button helpButton;
    private System.Windows.Forms.Button registerButton;
    private System.Windows.Forms.Button transferButton;
    private System.Windows.Forms.Button exitButton;
    private System.Windows.Forms.Label contactCaptionLabel;
    private System.Windows.Forms.LinkLabel contactLink;
    private System.Windows.Forms.Timer closeTimer;

    /// <summary>
    /// textKey is read here, before the Load event, so MainForm_Load can decode its messages and
    /// file names.
    /// </summary>
    public MainForm()
    {
        InitializeComponent();
        this.config = new ConfigData();
        this.textKey = this.config.GetKey();
        this.AllowDrop = true;
    }

    /// <summary>
    /// Opens the folder chosen in SourceDialog, then runs the licence check. An empty password or a
    /// rejected folder shows the reason and lets closeTimer end the program five seconds later. If
    /// the dialog is not closed with OK, no folder is opened and only the tooltips and the licence
    /// check run.
    /// </summary>
    private void MainForm_Load(object sender, EventArgs e)
    {
        SourceDialog sourceDialog = new SourceDialog();
        if (sourceDialog.ShowDialog() == DialogResult.OK)
        {
            if (sourceDialog.Password == null || sourceDialog.Password == string.Empty)
            {
                this.closeTimer.Enabled = true;
                return;
            }
            else if (sourceDialog.Accepted)
            {
                this.OpenSafeFolder(sourceDialog.Password);
                this.safeKey = sourceDialog.Key;
                this.LoadFileList();
            }
            else
            {
                this.statusLabel.Text = LocalizedText.Decode(this.config.InvalidFolderText, this.textKey);
                this.closeTimer.Enabled = true;
                return;
            }
        }
        this.SetToolTips();
        this.websiteLink.Text = LocalizedText.Decode(this.config.WebsiteText, this.textKey);
        // Data folder for the registration mark and the counter, built from two resource strings;
        // Register writes its mark to the same path.
        string dataFolder = ResourceStrings.Get(551104204) + Path.DirectorySeparatorChar + ResourceStrings.Get(551104181);
        string markPath = dataFolder + Path.DirectorySeparatorChar + LocalizedText.Decode(this.config.RegisteredFileName, this.textKey);
        string mark = FileStore.Read(markPath);
        // A matching mark means the copy is registered, so the counter below is neither read nor
        // advanced.
        if (mark == this.config.RegisteredMark)
        {
            this.unlocked = true;
            return;
        }
        string counterPath = LocalizedText.Decode(this.config.CounterFileName, this.textKey);
        counterPath = dataFolder + Path.DirectorySeparatorChar + counterPath;
        if (FileStore.Exists(counterPath))
        {
            // The counter file holds a decimal count that is advanced on every launch. For
            // example, a count of 21 with a folder of 1,500,000 bytes locks dragging out. A count
            // of 21 with 800,000 bytes does not, and the file is rewritten as 22 either way.
            int count = int.Parse(FileStore.Read(counterPath));
            if (count > 20 && FileUtils.GetDirectorySize(this.safeFolder) > 1000000L)
            {
                this.statusLabel.Text = LocalizedText.Decode(this.config.TrialExpiredText, this.textKey);
                this.unlocked = false;
            }
            count++;
            FileStore.Update(counterPath, count.ToString());
            return;
        }
        // First launch: the counter file does not exist yet, so it is created with the configured
        // initial value.
        FileStore.Save(counterPath, this.config.InitialCount[0]);
    }

    private void SetToolTips()
    {
        ToolTip toolTip = new ToolTip();
        toolTip.SetToolTip(this.settingsButton, ResourceStrings.Get(551098344));
        toolTip.SetToolTip(this.helpButton, ResourceStrings.Get(551098334));
        toolTip.SetToolTip(this.registerButton, ResourceStrings.Get(551097378));
        toolTip.SetToolTip(this.transferButton, ResourceStrings.Get(551097502));
        toolTip.SetToolTip(this.exitButton, ResourceStrings.Get(551098305));
    }

    /// <summary>
    /// Rebuilds the list from the top-level files of safeFolder only. Each Tag holds the encrypted
    /// file's full path, which the drag and delete handlers use.
    /// </summary>
    private void LoadFileList()
    {
        this.fileList.Clear();
        DirectoryInfo directoryInfo = new DirectoryInfo(this.safeFolder);
        FileInfo[] files = directoryInfo.GetFiles();
        foreach (FileInfo fileInfo in files)
        {
            string displayName = FileUtils.GetDisplayName(fileInfo.FullName);
            ListViewItem listViewItem = new ListViewItem();
            listViewItem.Tag = fileInfo.FullName;
            listViewItem.Text = displayName;
            listViewItem.ImageIndex = 0;
            this.fileList.Items.Add(listViewItem);
        }
    }

    /// <summary>
    /// safeFolder is assigned before the folder is created, so it keeps the path even if creation
    /// or the attribute change throws; any exception is swallowed.
    /// </summary>
    private void OpenSafeFolder(string name)
    {
        try
        {
            string folder = ResourceStrings.Get(551098292) + Path.DirectorySeparatorChar + name;
            this.safeFolder = folder;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            if (Directory.Exists(folder))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folder);
                // Assigning the attributes replaces all existing folder attributes with Hidden
                // alone.
                directoryInfo.Attributes = FileAttributes.Hidden;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Only file drops are accepted; any other data shows the no-drop cursor, so MainForm_DragDrop
    /// runs only for files.
    /// </summary>
    private void MainForm_DragEnter(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Effect = DragDropEffects.Link;
            return;
        }
        e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// Stores one dropped item: copies it into safeFolder, starts its encryption, lists it, and may
    /// delete the source.
    /// </summary>
    private void MainForm_DragDrop(object sender, DragEventArgs e)
    {
        try
        {
            // Only the first dropped path is used; any further items in the same drop are ignored.
            string source = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            this.statusLabel.Text = source.Trim();
            // The name is the text after the last occurrence of a resource separator string, plus
            // a resource suffix, placed inside safeFolder.
            string target = source.Substring(source.LastIndexOf(ResourceStrings.Get(551106647)) + 1);
            target += ResourceStrings.Get(551098303);
            target = this.safeFolder + Path.DirectorySeparatorChar + target;
            this.Cursor = Cursors.WaitCursor;
            this.Update();
            System.Threading.Thread.Sleep(50);
            FileCopier fileCopier = new FileCopier();
            fileCopier.Copy(source, target);
            // This matches the output name that EncryptWorker builds from the same target path.
            string encryptedFile = target + CryptoHelper.EncryptedExtension;
            this.encryptDone = false;
            this.StartEncrypt(target, encryptedFile);
            // The item is listed straight away, while the worker thread may still be running.
            this.AddListItem(target, encryptedFile);
            if (this.deleteOriginal)
            {
                // Blocks the UI thread until EncryptWorker's finally block sets the flag, because
                // the source may only be removed after the outcome is known.
                while (!this.encryptDone)
                {
                    System.Threading.Thread.Sleep(100);
                }
                if (this.working)
                {
                    return; // the encryption failed, so the original stays
                }
                FileInfo fileInfo = new FileInfo(source);
                // A dropped folder is removed through FileUtils.DeleteDirectory; a plain file is
                // removed with File.Delete.
                if ((fileInfo.Attributes & FileAttributes.Directory) != 0)
                {
                    FileUtils.DeleteDirectory(source);
                }
                else
                {
                    File.Delete(source);
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ResourceStrings.Get(551098246) + ex.ToString());
        }
        finally
        {
            this.Cursor = Cursors.Arrow;
        }
    }

    /// <summary>
    /// Left-button drag of selected items; nothing happens while the copy is locked or nothing is
    /// selected.
    /// </summary>
    private void fileList_ItemDrag(object sender, ItemDragEventArgs e)
    {
        if (!this.unlocked)
        {
            return;
        }
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            if (this.fileList.SelectedItems.Count <= 0)
            {
                return;
            }
            // Collects the encrypted paths of every selected item, but only the first one is
            // decrypted below.
            string[] paths = new string[this.fileList.SelectedItems.Count];
            int index = 0;
            foreach (ListViewItem listViewItem in this.fileList.SelectedItems)
            {
                paths[index] = listViewItem.Tag.ToString();
                index++;
            }
            this.Cursor = Cursors.WaitCursor;
            this.statusLabel.Text = ResourceStrings.Get(551098274);
            this.decryptDone = false;
            this.StartDecrypt(paths[0]);
            // Waits on the UI thread until DecryptWorker has finished, so the plain file exists
            // before the drag begins.
            while (!this.decryptDone)
            {
                System.Threading.Thread.Sleep(100);
            }
            string folder = FileUtils.GetFolderPath(paths[0]);
            string decryptedFile = FileUtils.GetDisplayName(paths[0]);
            decryptedFile = folder + decryptedFile;
            // The file-drop data is built from the selected paths, and the string format then
            // carries the decrypted file's path.
            DataObject dataObject = new DataObject(DataFormats.FileDrop, paths);
            paths[0] = decryptedFile;
            dataObject.SetData(DataFormats.StringFormat, paths[0]);
            base.DoDragDrop(dataObject, System.Windows.Forms.DragDropEffects.Move);
            this.statusLabel.Text = ResourceStrings.Get(551098259);
            this.Cursor = Cursors.Arrow;
        }
    }

    /// <summary>
    /// Builds the key from safeKey: its TextHasher hash, as UTF-8 bytes, encrypted with itself.
    /// StartEncrypt uses the same steps, so both must stay identical or stored files cannot be
    /// decrypted.
    /// </summary>
    private void StartDecrypt(string file)
    {
        string key = TextHasher.Hash(this.safeKey);
        FileJob job = default(FileJob);
        job.Key = CryptoHelper.Encrypt(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(key));
        job.FilePath = file;
        this.working = true;
        System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.DecryptWorker));
        // A background thread does not keep the process alive if the form closes while the worker
        // runs.
        thread.IsBackground = true;
        thread.Start(job);
    }

    /// <summary>
    /// Adds one row after a drop. The display text comes from the plain copy's path, and the Tag
    /// holds the encrypted file's path.
    /// </summary>
    private void AddListItem(string file, string encryptedFile)
    {
        ListViewItem listViewItem = new ListViewItem();
        listViewItem.Text = FileUtils.GetDisplayName(file);
        listViewItem.Tag = encryptedFile;
        listViewItem.ImageIndex = 0;
        this.fileList.Items.Add(listViewItem);
        this.fileList.Update();
    }

    private void StartEncrypt(string file, string encryptedFile)
    {
        string key = TextHasher.Hash(this.safeKey);
        FileJob job = default(FileJob);
        job.Key = CryptoHelper.Encrypt(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(key));
        job.FilePath = file;
        this.working = true;
        System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.EncryptWorker));
        thread.IsBackground = true;
        thread.Start(job);
    }

    /// <summary>
    /// Writes a file in this layout: a DecHashStruct header, then chunks. Each chunk is an
    /// EncStruct holding the base64 salt and ciphertext length, followed by the ciphertext. The
    /// header slot is skipped at first and filled in last with the encrypted SHA-512 digest of the
    /// whole plaintext.
    /// </summary>
    private void EncryptWorker(object state)
    {
        FileJob job = (FileJob)state;
        FileStream input = null;
        FileStream output = null;
        try
        {
            input = new FileStream(job.FilePath, FileMode.Open, FileAccess.Read);
            output = new FileStream(job.FilePath + CryptoHelper.EncryptedExtension, FileMode.Create, FileAccess.Write);
            long position = 0L;
            FileAESEnc.DecHashStruct header = default(FileAESEnc.DecHashStruct);
            int headerSize = Marshal.SizeOf(typeof(FileAESEnc.DecHashStruct));
            long outputPosition = headerSize;
            // 16 MiB buffer, large enough for the biggest chunk Random.Next can ask for, since its
            // upper bound is exclusive.
            byte[] buffer = new byte[16777216];
            SHA512Managed sha512Managed = new SHA512Managed();
            long ticks = DateTime.Now.Ticks;
            // Seeds Random by OR-ing the low and high 32 bits of the current tick count.
            Random random = new Random((int)(ticks & uint.MaxValue) | (int)(ticks >> 32));
            do
            {
                input.Position = position;
                output.Position = outputPosition;
                // Each chunk reads between 1 MiB and just under 16 MiB. For a 5,000,000-byte file,
                // a first draw of 2,000,000 gives chunks of 2,000,000 and then at most 3,000,000
                // bytes. An empty file still passes through the loop once and gets one chunk of
                // zero plaintext bytes.
                int read = input.Read(buffer, 0, random.Next(1048576, 16777216));
                position += read;
                FileAESEnc.EncStruct chunkHeader = default(FileAESEnc.EncStruct);
                byte[] salt;
                byte[] encrypted = CryptoHelper.Encrypt(buffer, read, job.Key, out salt);
                // The digest covers exactly the plaintext bytes read, in file order, which is what
                // DecryptWorker hashes after decrypting.
                sha512Managed.TransformBlock(buffer, 0, read, buffer, 0);
                chunkHeader.Encsalt = Convert.ToBase64String(salt);
                chunkHeader.EncLength = encrypted.Length;
                byte[] chunkHeaderBytes = CryptoHelper.ToBytes(chunkHeader);
                output.Write(chunkHeaderBytes, 0, chunkHeaderBytes.Length);
                outputPosition += chunkHeaderBytes.Length;
                output.Position = outputPosition;
                output.Write(encrypted, 0, encrypted.Length);
                outputPosition += encrypted.Length;
            }
            while (position < input.Length);
            // A zero-length final block only completes the digest; all data was already added
            // chunk by chunk.
            sha512Managed.TransformFinalBlock(buffer, 0, 0);
            header.AllHashCode = Convert.ToBase64String(CryptoHelper.Encrypt(sha512Managed.Hash, job.Key));
            // Seeks back to the reserved slot at offset zero to write the header last.
            output.Position = 0L;
            output.Write(CryptoHelper.ToBytes(header), 0, headerSize);
            output.Flush();
            this.working = false;
        }
        catch (Exception ex)
        {
            MessageBox.Show(ResourceStrings.Get(551098246) + ex.ToString());
        }
        finally
        {
            if (input != null)
            {
                input.Close();
            }
            if (output != null)
            {
                output.Close();
            }
            // Removes the plain copy inside safeFolder whatever the outcome, before the done flag
            // is raised for the waiting UI thread.
            File.Delete(job.FilePath);
            this.encryptDone = true;
        }
    }

    private void fileList_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Reverses EncryptWorker's layout into a file beside the encrypted one.
    /// Path.GetFileNameWithoutExtension drops the last extension from the name.
    /// </summary>
    private void DecryptWorker(object state)
    {
        FileJob job = (FileJob)state;
        FileStream input = null;
        string target = Path.GetDirectoryName(job.FilePath) + ResourceStrings.Get(551106647) + Path.GetFileNameWithoutExtension(job.FilePath);
        FileStream output = null;
        try
        {
            input = new FileStream(job.FilePath, FileMode.Open, FileAccess.Read);
            output = new FileStream(target, FileMode.Create, FileAccess.Write);
            long outputPosition = 0L;
            int headerSize = Marshal.SizeOf(typeof(FileAESEnc.DecHashStruct));
            byte[] headerBytes = new byte[headerSize];
            input.Position = 0L;
            input.Read(headerBytes, 0, headerSize);
            long position = headerSize;
            FileAESEnc.DecHashStruct header = (FileAESEnc.DecHashStruct)CryptoHelper.FromBytes(headerBytes, typeof(FileAESEnc.DecHashStruct));
            byte[] expectedHash;
            try
            {
                // The stored digest is decrypted before any chunk is read, so a wrong key fails
                // early; the stream is closed and the error is passed on to the outer handler.
                expectedHash = CryptoHelper.Decrypt(Convert.FromBase64String(header.AllHashCode), job.Key);
            }
            catch
            {
                input.Close();
                output.Close();
                throw;
            }
            SHA512Managed sha512Managed = new SHA512Managed();
            int chunkHeaderSize = Marshal.SizeOf(typeof(FileAESEnc.EncStruct));
            byte[] chunkHeaderBytes = new byte[chunkHeaderSize];
            do
            {
                input.Position = position;
                // Each chunk starts with a fixed-size EncStruct, whose EncLength says how many
                // ciphertext bytes follow.
                int read = input.Read(chunkHeaderBytes, 0, chunkHeaderSize);
                position += read;
                FileAESEnc.EncStruct chunkHeader;
                try
                {
                    chunkHeader = (FileAESEnc.EncStruct)CryptoHelper.FromBytes(chunkHeaderBytes, typeof(FileAESEnc.EncStruct));
                }
                catch
                {
                    input.Close();
                    output.Close();
                    throw;
                }
                byte[] salt = Convert.FromBase64String(chunkHeader.Encsalt);
                byte[] encrypted = new byte[chunkHeader.EncLength];
                read = input.Read(encrypted, 0, chunkHeader.EncLength);
                position += read;
                byte[] decrypted;
                try
                {
                    // Each chunk is decrypted with its own stored salt, then appended and hashed
                    // in order.
                    decrypted = CryptoHelper.Decrypt(encrypted, job.Key, salt);
                }
                catch
                {
                    input.Close();
                    output.Close();
                    throw;
                }
                output.Position = outputPosition;
                output.Write(decrypted, 0, decrypted.Length);
                outputPosition += decrypted.Length;
                sha512Managed.TransformBlock(decrypted, 0, decrypted.Length, decrypted, 0);
            }
            while (position < input.Length);
            output.Flush();
            sha512Managed.TransformFinalBlock(chunkHeaderBytes, 0, 0);
            // Compares the digest of the decrypted output with the one stored in the header.
            CryptoHelper.CompareHashes(sha512Managed.Hash, expectedHash);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ResourceStrings.Get(551098246) + ex.ToString());
        }
        finally
        {
            if (input != null)
            {
                input.Close();
            }
            if (output != null)
            {
                output.Close();
            }
            FileVerifier fileVerifier = new FileVerifier();
            // FileVerifier runs on the output path in every case, before the flag releases the
            // waiting UI thread.
            fileVerifier.Verify(target, true);
            this.decryptDone = true;
        }
    }

    private void websiteLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Opens the link text through the shell; MainForm_Load sets that text from the
        // configuration.
        System.Diagnostics.Process.Start(this.websiteLink.Text);
    }

    private void settingsButton_Click(object sender, EventArgs e)
    {
        SettingsForm settingsForm = new SettingsForm();
        // The current setting is passed in, and the result is copied back only when the dialog
        // returns OK.
        settingsForm.DeleteOriginal = this.deleteOriginal;
        if (settingsForm.ShowDialog() == DialogResult.OK)
        {
            this.deleteOriginal = settingsForm.DeleteOriginal;
        }
    }

    /// <summary>
    /// Deletes the first selected item's file from disk, then removes its row. With nothing
    /// selected, a message is shown instead.
    /// </summary>
    private void deleteMenuItem_Click(object sender, EventArgs e)
    {
        int index = 0;
        if (this.fileList.SelectedItems.Count > 0)
        {
            index = this.fileList.SelectedItems[0].Index;
            ListViewItem listViewItem = this.fileList.SelectedItems[0];
            string path = listViewItem.Tag.ToString();
            File.Delete(path);
            this.fileList.Items.RemoveAt(index);
            this.fileList.Update();
            return;
        }
        MessageBox.Show(LocalizedText.Decode(this.config.NoSelectionText, this.textKey));
    }

    /// <summary>
    /// The mode dialog picks export or import. Export needs at least one file and packs safeFolder
    /// into a chosen target through ProgressForm. Import copies the chosen file into safeFolder,
    /// verifies it, and merges the folder it yields.
    /// </summary>
    private void transferButton_Click(object sender, EventArgs e)
    {
        ModeDialog modeDialog = new ModeDialog();
        if (modeDialog.ShowDialog() == DialogResult.OK)
        {
            this.exportMode = modeDialog.ExportMode;
            if (this.exportMode)
            {
                if (Directory.Exists(this.safeFolder))
                {
                    int count = 0;
                    DirectoryInfo directoryInfo = new DirectoryInfo(this.safeFolder);
                    FileInfo[] files = directoryInfo.GetFiles();
                    // This loop only counts the entries, so count ends equal to files.Length.
                    for (int i = 0; i < files.Length; i++)
                    {
                        count++;
                    }
                    if (count == 0)
                    {
                        MessageBox.Show(LocalizedText.Decode(this.config.EmptyFolderText, this.textKey));
                        return;
                    }
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        string fileName = saveFileDialog.FileName;
                        ProgressForm progressForm = new ProgressForm();
                        progressForm.SourceFolder = this.safeFolder;
                        progressForm.TargetName = fileName;
                        // Places the non-modal progress window 20 pixels right of and 30 pixels
                        // below the main form's corner.
                        progressForm.StartPosition = FormStartPosition.Manual;
                        progressForm.Left = this.Left + 20;
                        progressForm.Top = this.Top + 30;
                        progressForm.Show();
                        progressForm.Start();
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(LocalizedText.Decode(this.config.EmptyFolderText, this.textKey));
                    return;
                }
            }
            else
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                if (openFileDialog.ShowDialog() == DialogResult.OK && openFileDialog.FileName != string.Empty)
                {
                    this.importFile = openFileDialog.FileName;
                    string copiedFile = this.safeFolder + Path.DirectorySeparatorChar + Path.GetFileName(this.importFile);
                    // File.Copy without overwrite throws if a file of the same name is already in
                    // safeFolder.
                    File.Copy(this.importFile, copiedFile);
                    FileVerifier fileVerifier = new FileVerifier();
                    if (fileVerifier.Verify(copiedFile, false))
                    {
                        // After verification, the extracted files are expected in a folder named
                        // after the import file without its extension.
                        string extractedFolder = this.safeFolder + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(this.importFile);
                        if (Directory.Exists(extractedFolder))
                        {
                            this.CopyFilesFrom(extractedFolder);
                            File.Delete(copiedFile);
                            FileUtils.DeleteDirectory(extractedFolder);
                            this.LoadFileList();
                            MessageBox.Show(LocalizedText.Decode(this.config.ImportDoneText, this.textKey));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies only the top-level files of the given folder into safeFolder, overwriting files with
    /// the same name.
    /// </summary>
    private void CopyFilesFrom(string folder)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(folder);
        FileInfo[] files = directoryInfo.GetFiles();
        for (int i = 0; i < files.Length; i++)
        {
            FileInfo fileInfo = files[i];
            if (fileInfo != null)
            {
                File.Copy(fileInfo.FullName, this.safeFolder + Path.DirectorySeparatorChar + Path.GetFileName(fileInfo.FullName), true);
            }
        }
    }

    private void exitButton_Click(object sender, EventArgs e)
    {
        base.Close();
        System.Windows.Forms.Application.Exit();
    }

    private void contactLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        System.Diagnostics.Process.Start(LocalizedText.Decode(this.config.ContactText, this.textKey));
    }

    private void closeTimer_Tick(object sender, EventArgs e)
    {
        // The timer is disabled first so it cannot tick again while the form is closing.
        this.closeTimer.Enabled = false;
        base.Close();
        System.Windows.Forms.Application.Exit();
    }

    private void helpButton_Click(object sender, EventArgs e)
    {
        System.Diagnostics.Process.Start(ResourceStrings.Get(551104266));
    }

    private void registerButton_Click(object sender, EventArgs e)
    {
        AccountDialog accountDialog = new AccountDialog();
        if (accountDialog.ShowDialog() == DialogResult.OK)
        {
            this.accountId = accountDialog.AccountId;
            this.accountCode = accountDialog.Code;
            this.Register(this.accountId, this.accountCode);
        }
    }

    /// <summary>
    /// Returns false for an empty id or code. The expected code is the TextHasher hash of the id
    /// encoded with textKey, cut to the configured range. For instance, a range start of 3 with
    /// length 6 would take characters 3 to 8 of the hash. A match unlocks dragging and writes the
    /// mark that MainForm_Load looks for.
    /// </summary>
    private bool Register(string folderID, string code)
    {
        bool result = false;
        if (folderID == string.Empty || code == string.Empty)
        {
            return result;
        }
        string expected = LocalizedText.Encode(folderID, this.textKey);
        expected = TextHasher.Hash(expected).Substring(this.config.CodeRange[0], this.config.CodeRange[8]);
        if (expected == code)
        {
            this.unlocked = true;
        }
        else
        {
            return result;
        }
        string dataFolder = ResourceStrings.Get(551104204) + Path.DirectorySeparatorChar + ResourceStrings.Get(551104181);
        string markPath = dataFolder + Path.DirectorySeparatorChar + LocalizedText.Decode(this.config.RegisteredFileName, this.textKey);
        FileStore.Save(markPath, this.config.RegisteredMark);
        return true;
    }

    /// <summary>
    /// Disposes the designer container, which owns the menu, image list and timer created with it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and lays out the controls, takes their names and texts from ResourceStrings, and
    /// wires every event handler. This includes Load, DragDrop and DragEnter, so MainForm_Load runs
    /// only after the constructor has finished.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
        this.fileList = new System.Windows.Forms.ListView();
        this.fileMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.fileImages = new System.Windows.Forms.ImageList(this.components);
        this.statusLabel = new System.Windows.Forms.Label();
        this.websiteCaptionLabel = new System.Windows.Forms.Label();
        this.websiteLink = new System.Windows.Forms.LinkLabel();
        this.settingsButton = new System.Windows.Forms.Button();
        this.helpButton = new System.Windows.Forms.Button();
        this.registerButton = new System.Windows.Forms.Button();
        this.transferButton = new System.Windows.Forms.Button();
        this.exitButton = new System.Windows.Forms.Button();
        this.contactCaptionLabel = new System.Windows.Forms.Label();
        this.contactLink = new System.Windows.Forms.LinkLabel();
        this.closeTimer = new System.Windows.Forms.Timer(this.components);
        this.fileMenu.SuspendLayout();
        base.SuspendLayout();
        this.fileList.ContextMenuStrip = this.fileMenu;
        this.fileList.Location = new Point(0, 82);
        this.fileList.Name = ResourceStrings.Get(551098165);
        this.fileList.Size = new Size(285, 168);
        this.fileList.SmallImageList = this.fileImages;
        this.fileList.TabIndex = 0;
        this.fileList.UseCompatibleStateImageBehavior = false;
        this.fileList.View = View.List;
        this.fileList.ItemDrag += new ItemDragEventHandler(this.fileList_ItemDrag);
        this.fileList.SelectedIndexChanged += new EventHandler(this.fileList_SelectedIndexChanged);
        this.fileMenu.Items.AddRange(new ToolStripItem[] { this.deleteMenuItem });
        this.fileMenu.Name = ResourceStrings.Get(551098149);
        this.fileMenu.Size = new Size(114, 26);
        this.deleteMenuItem.Image = (Image)resources.GetObject(ResourceStrings.Get(551098141));
        this.deleteMenuItem.ImageTransparentColor = Color.Transparent;
        this.deleteMenuItem.Name = ResourceStrings.Get(551096569);
        this.deleteMenuItem.Size = new Size(113, 22);
        this.deleteMenuItem.Text = ResourceStrings.Get(551096543);
        this.deleteMenuItem.Click += new EventHandler(this.deleteMenuItem_Click);
        this.fileImages.ImageStream = (ImageListStreamer)resources.GetObject(ResourceStrings.Get(551096524));
        this.fileImages.TransparentColor = Color.Transparent;
        this.fileImages.Images.SetKeyName(0, ResourceStrings.Get(551096481));
        this.statusLabel.AutoSize = true;
        this.statusLabel.Location = new Point(12, 55);
        this.statusLabel.Name = ResourceStrings.Get(551106447);
        this.statusLabel.Size = new Size(23, 12);
        this.statusLabel.TabIndex = 1;
        this.statusLabel.Text = ResourceStrings.Get(551108555);
        this.websiteCaptionLabel.AutoSize = true;
        this.websiteCaptionLabel.Location = new Point(-1, 257);
        this.websiteCaptionLabel.Name = ResourceStrings.Get(551104544);
        this.websiteCaptionLabel.Size = new Size(65, 12);
        this.websiteCaptionLabel.TabIndex = 3;
        this.websiteCaptionLabel.Text = ResourceStrings.Get(551096464);
        this.websiteLink.AutoSize = true;
        this.websiteLink.Font = new Font(ResourceStrings.Get(551104870), 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.websiteLink.Location = new Point(84, 257);
        this.websiteLink.Name = ResourceStrings.Get(551106462);
        this.websiteLink.Size = new Size(107, 22);
        this.websiteLink.TabIndex = 4;
        this.websiteLink.TabStop = true;
        this.websiteLink.Text = ResourceStrings.Get(551104848);
        this.websiteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.websiteLink_LinkClicked);
        this.settingsButton.BackColor = Color.Transparent;
        this.settingsButton.BackgroundImage = (Image)resources.GetObject(ResourceStrings.Get(551096449));
        this.settingsButton.BackgroundImageLayout = ImageLayout.Stretch;
        this.settingsButton.Cursor = Cursors.Hand;
        this.settingsButton.Location = new Point(9, 12);
        this.settingsButton.Name = ResourceStrings.Get(551108171);
        this.settingsButton.Size = new Size(39, 34);
        this.settingsButton.TabIndex = 5;
        this.settingsButton.UseVisualStyleBackColor = false;
        this.settingsButton.Click += new EventHandler(this.settingsButton_Click);
        this.helpButton.BackgroundImage = (Image)resources.GetObject(ResourceStrings.Get(551096423));
        this.helpButton.BackgroundImageLayout = ImageLayout.Stretch;
        this.helpButton.Cursor = Cursors.Hand;
        this.helpButton.Location = new Point(97, 12);
        this.helpButton.Name = ResourceStrings.Get(551108549);
        this.helpButton.Size = new Size(39, 34);
        this.helpButton.TabIndex = 6;
        this.helpButton.UseVisualStyleBackColor = true;
        this.helpButton.Click += new EventHandler(this.helpButton_Click);
        this.registerButton.AllowDrop = true;
        this.registerButton.BackColor = Color.Transparent;
        this.registerButton.BackgroundImage = (Image)resources.GetObject(ResourceStrings.Get(551096389));
        this.registerButton.BackgroundImageLayout = ImageLayout.Stretch;
        this.registerButton.Cursor = Cursors.Hand;
        this.registerButton.Location = new Point(147, 12);
        this.registerButton.Name = ResourceStrings.Get(551096379);
        this.registerButton.Size = new Size(39, 34);
        this.registerButton.TabIndex = 7;
        this.registerButton.UseVisualStyleBackColor = false;
        this.registerButton.Click += new EventHandler(this.registerButton_Click);
        this.transferButton.BackgroundImage = (Image)resources.GetObject(ResourceStrings.Get(551096361));
        this.transferButton.BackgroundImageLayout = ImageLayout.Stretch;
        this.transferButton.Location = new Point(54, 12);
        this.transferButton.Name = ResourceStrings.Get(551096335);
        this.transferButton.Size = new Size(39, 34);
        this.transferButton.TabIndex = 8;
        this.transferButton.UseVisualStyleBackColor = true;
        this.transferButton.Click += new EventHandler(this.transferButton_Click);
        this.exitButton.BackColor = Color.Transparent;
        this.exitButton.BackgroundImage = (Image)resources.GetObject(ResourceStrings.Get(551096829));
        this.exitButton.BackgroundImageLayout = ImageLayout.Stretch;
        this.exitButton.Location = new Point(193, 13);
        this.exitButton.Name = ResourceStrings.Get(551105235);
        this.exitButton.Size = new Size(39, 34);
        this.exitButton.TabIndex = 9;
        this.exitButton.UseVisualStyleBackColor = false;
        this.exitButton.Click += new EventHandler(this.exitButton_Click);
        this.contactCaptionLabel.AutoSize = true;
        this.contactCaptionLabel.Location = new Point(-1, 287);
        this.contactCaptionLabel.Name = ResourceStrings.Get(551104967);
        this.contactCaptionLabel.Size = new Size(83, 12);
        this.contactCaptionLabel.TabIndex = 10;
        this.contactCaptionLabel.Text = ResourceStrings.Get(551096787);
        this.contactLink.AutoSize = true;
        this.contactLink.Font = new Font(ResourceStrings.Get(551104870), 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.contactLink.Location = new Point(84, 296);
        this.contactLink.Name = ResourceStrings.Get(551108235);
        this.contactLink.Size = new Size(121, 22);
        this.contactLink.TabIndex = 11;
        this.contactLink.TabStop = true;
        this.contactLink.Text = ResourceStrings.Get(551108196);
        this.contactLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.contactLink_LinkClicked);
        this.closeTimer.Interval = 5000;
        this.closeTimer.Tick += new EventHandler(this.closeTimer_Tick);
        this.AllowDrop = true;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        base.ClientSize = new Size(284, 327);
        base.Controls.Add(this.contactLink);
        base.Controls.Add(this.contactCaptionLabel);
        base.Controls.Add(this.exitButton);
        base.Controls.Add(this.transferButton);
        base.Controls.Add(this.registerButton);
        base.Controls.Add(this.helpButton);
        base.Controls.Add(this.settingsButton);
        base.Controls.Add(this.websiteLink);
        base.Controls.Add(this.websiteCaptionLabel);
        base.Controls.Add(this.statusLabel);
        base.Controls.Add(this.fileList);
        this.Font = new Font(ResourceStrings.Get(551104870), 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
        this.Icon = (Icon)resources.GetObject(ResourceStrings.Get(551105226));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = ResourceStrings.Get(551096783);
        this.Text = ResourceStrings.Get(551096755);
        base.Load += new EventHandler(this.MainForm_Load);
        this.DragDrop += new DragEventHandler(this.MainForm_DragDrop);
        this.DragEnter += new DragEventHandler(this.MainForm_DragEnter);
        this.fileMenu.ResumeLayout(false);
        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
