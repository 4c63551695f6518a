// Stand-in for the codec of the texts kept in ConfigData. No text is decoded or encoded here:
// each passes through unchanged, so Decode(Encode(x)) is x.
public static class LocalizedText
{
    public static string Decode(string text, string key)
    {
        return text;
    }

    public static string GetText(string text, string language)
    {
        return Decode(text, language);
    }

    public static string Encode(string text, string key)
    {
        return text;
    }
}
