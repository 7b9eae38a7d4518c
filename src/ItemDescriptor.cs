public static class ItemDescriptor
{
    /// <summary>
    /// One line of a prompt: the sentence of id and the control (a Controls member) that does it.
    /// </summary>
    public struct Code
    {
        public int id;
        public string key;

        public Code(int id, string key)
        {
            this.id = id;
            this.key = key;
        }

        public string text => "[" + key + "] " + Language.ReadSentence(id);
    }
}
