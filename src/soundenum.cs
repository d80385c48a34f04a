/// <summary>
/// Index of a clip group in soundMainScript.clips.
/// </summary>
public enum soundenum
{
    shit,
    fart,
    burp
}
