using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs each test in a new empty folder, where the program keeps its data, and reaches the forms' private members.
/// </summary>
public abstract class ProgramTest : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private readonly string startFolder = Environment.CurrentDirectory;

    protected ProgramTest()
    {
        Directory.CreateDirectory(Folder);
        Environment.CurrentDirectory = Folder;
        // Mono's file dialogs open in the desktop folder and complain when a new machine has none.
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = startFolder;
        Directory.Delete(Folder, true);
    }

    protected static string SafeFolder(string password)
    {
        return Path.Combine(ResourceStrings.Get(551098292), HashCalculator.ComputeHash(TextHasher.ComputeMd5Hex(password)));
    }

    protected static string CounterPath
    {
        get { return Path.Combine(ResourceStrings.Get(551104204), ResourceStrings.Get(551104181), "CounterFileName"); }
    }

    /// <summary>
    /// Starts MainForm as the program does, answering its password dialog with the steps given.
    /// </summary>
    protected static MainForm Start(Dialogs dialogs)
    {
        MainForm form = new MainForm();
        form.Show();
        Assert.False(dialogs.Pending, "a dialog step was not taken");
        return form;
    }

    protected static MainForm Start(string password)
    {
        using (Dialogs dialogs = new Dialogs(Password(password, password)))
        {
            return Start(dialogs);
        }
    }

    protected static Action<Form> Password(string first, string second)
    {
        return form =>
        {
            form.Controls["tboxPassword"].Text = first;
            form.Controls["tboxPasswordAgain"].Text = second;
            ((Button)form.Controls["btnPassword"]).PerformClick();
        };
    }

    /// <summary>
    /// Sets what the dialog asks for, then presses its OK, Save or Open button.
    /// </summary>
    protected static Action<Form> Ok(Action<Form> set)
    {
        return form =>
        {
            set(form);
            ((Button)form.AcceptButton).PerformClick();
        };
    }

    protected static Action<Form> FileName(string path)
    {
        return Ok(form => form.Controls.OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path);
    }

    protected static T Get<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    protected static void Set(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    protected static object Call(object target, string name, params object[] args)
    {
        return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    protected static void Drop(MainForm form, string path)
    {
        DataObject data = new DataObject(DataFormats.FileDrop, new string[] { path });
        Call(form, "MainForm_DragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link));
    }

    /// <summary>
    /// Decrypts a listed item as dragging it out does, and gives the bytes of the file that comes out under the safe root.
    /// </summary>
    protected static byte[] Decrypt(MainForm form, ListViewItem item)
    {
        Decrypt(form, item.Tag.ToString());
        string[] files = Directory.GetFiles(ResourceStrings.Get(551098292), item.Text, SearchOption.AllDirectories);
        return files.Length == 1 ? File.ReadAllBytes(files[0]) : null;
    }

    protected static void Decrypt(MainForm form, string path)
    {
        Set(form, "decryptDone", false);
        Call(form, "StartDecrypt", path);
        Wait(() => Get<bool>(form, "decryptDone"));
    }

    protected static void Wait(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(60);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
    }
}

/// <summary>
/// Answers the modal dialogs that a call on this thread opens: each message box is noted and closed,
/// each other dialog gets the next step. A dialog still open after 60 seconds is closed, so no test waits for ever.
/// </summary>
public sealed class Dialogs : IDisposable
{
    public readonly List<string> Messages = new List<string>();
    private readonly Queue<Action<Form>> steps;
    private readonly HashSet<Form> closed = new HashSet<Form>();
    private readonly Timer timer = new Timer();
    private bool busy;
    private int ticks;

    public Dialogs(params Action<Form>[] steps)
    {
        this.steps = new Queue<Action<Form>>(steps);
        timer.Interval = 50;
        timer.Tick += Answer;
        timer.Start();
    }

    public bool Pending
    {
        get { return steps.Count > 0; }
    }

    private void Answer(object sender, EventArgs e)
    {
        Form top = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.Visible && !closed.Contains(form));
        if (top == null)
        {
            return;
        }
        FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
        if (text != null || ++ticks > 1200)
        {
            Messages.Add(text == null ? null : (string)text.GetValue(top));
            closed.Add(top);
            top.BeginInvoke(new Action(top.Close));
        }
        else if (!busy && steps.Count > 0)
        {
            Action<Form> step = steps.Dequeue();
            busy = true;
            top.BeginInvoke(new Action(() =>
            {
                step(top);
                busy = false;
            }));
        }
    }

    public void Dispose()
    {
        timer.Dispose();
    }
}
