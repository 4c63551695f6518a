// Stand-in for the program's hidden settings. Each text holds a placeholder, its own member's name,
// never the text it stands for.
public sealed class ConfigData
{
    public string InvalidFolderText = "InvalidFolderText";
    public string WebsiteText = "WebsiteText";
    public string RegisteredFileName = "RegisteredFileName";
    public string CounterFileName = "CounterFileName";
    public string TrialExpiredText = "TrialExpiredText";
    public string EmptyFolderText = "EmptyFolderText";
    public string ImportDoneText = "ImportDoneText";
    public string NoSelectionText = "NoSelectionText";
    public string ContactText = "ContactText";
    public string EnterPasswordText = "EnterPasswordText";
    public string CreatePasswordText = "CreatePasswordText";
    public string ConfirmPasswordText = "ConfirmPasswordText";
    public string PasswordMismatchText = "PasswordMismatchText";
    public string WrongPasswordText = "WrongPasswordText";
    public string RegisteredMark = "RegisteredMark";

    // CodeRange[0] is where the registration code starts in its hash, CodeRange[8] its length.
    public int[] CodeRange = { 0, 1, 2, 3, 4, 5, 6, 7, 8 };

    // The start counter's first value.
    public string[] InitialCount = { "1" };

    public string GetKey()
    {
        return "GetKey";
    }

    public string GetLanguage()
    {
        return GetKey();
    }
}
