/*
 * Supplies a settable text through TextProvider, starting from the constructor argument.
 */
namespace DTM.Model
{
    public class FixedText : TextProvider
    {
        public FixedText(string txt)
        {
            Text = txt;
        }
        public string Text { get; set; }
    }

}
