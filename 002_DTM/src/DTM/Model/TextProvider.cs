/*
 * Declares a text value that can be read and written.
 */
namespace DTM.Model
{
    public interface TextProvider
    {
        string Text
        {
            get; set;
        }
    }
}
