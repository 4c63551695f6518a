// Stand-in for the program's hidden string table. The real strings are kept out of the source and
// none is decoded here: every number gives the same kind of placeholder, "S" followed by the number.
public static class ResourceStrings
{
    public static string GetString(int id)
    {
        return "S" + id;
    }

    public static string Get(int id)
    {
        return GetString(id);
    }
}
