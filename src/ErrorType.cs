/// <summary>
/// Three tones a message can carry: neutral, positive or negative.
/// </summary>
public enum ErrorType
{
    Neutral,
    Positive,
    Negative
}
