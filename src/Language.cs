/// <summary>
/// The game's sentences by code; with capital the first letter is made upper case, for a sentence
/// that stands alone.
/// </summary>
public static class Language
{
    public static string ReadSentence(int code, bool capital = false)
    {
        string sentence = Localize.Sentences.Get(code);
        return capital && sentence.Length > 0 ? char.ToUpper(sentence[0]) + sentence.Substring(1) : sentence;
    }
}
