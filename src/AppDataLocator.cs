using System;
using System.IO;

/// <summary>
/// Finds the folder the program runs from, where its data files are shipped.
/// </summary>
public static class AppDataLocator
{
    public static string GetInstallDirectory()
    {
        return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
    }
}
