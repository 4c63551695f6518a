/// <summary>
/// Holds, while a recursive write runs, the owner, flags and comment that the entries made for a directory's contents take.
/// </summary>
public static class ProgressTracker
{
    private static bool active;
    private static string owner;
    private static int flags;
    private static string comment;

    public static void Begin(long size, string owner, int flags, string comment)
    {
        ProgressTracker.owner = owner;
        ProgressTracker.flags = flags;
        ProgressTracker.comment = comment;
        active = true;
    }

    public static void End()
    {
        active = false;
        owner = null;
        comment = null;
        flags = 0;
    }

    internal static void Apply(ArchiveEntry entry)
    {
        if (active)
        {
            entry.SetOwner(owner);
            entry.SetFlags(flags);
            entry.SetComment(comment);
        }
    }
}
