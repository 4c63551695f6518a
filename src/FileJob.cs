/// <summary>
/// What an encrypt or decrypt worker is given: the key and the file to work on.
/// </summary>
public struct FileJob
{
    public byte[] Key;
    public string FilePath;
}
