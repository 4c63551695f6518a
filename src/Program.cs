using System;
using System.Windows.Forms;

static class Program
{
    /// <summary>
    /// Opens MainForm, or MainForm2 when the first argument is "MainForm2".
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        Application.Run(args.Length > 0 && args[0] == "MainForm2" ? (Form)new MainForm2() : new MainForm());
    }
}
