namespace Library
{
    // Texts shown to the user, by ID (the language pack).
    public interface ITextProvider
    {
        string get(string ID);
    }
}
