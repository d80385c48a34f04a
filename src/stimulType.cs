/// <summary>
/// What a stimulus is to a creature's senses.
/// </summary>
public enum stimulType
{
    threat,
    sight,
    sound,
    smell
}
