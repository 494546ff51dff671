/*
 * Holds a text and its position. Text and Content read and write the same string, so setting
 * either changes both.
 */
namespace DTM.Model
{
    public class Description : IDescription
    {
        public Description(string content, Point point)
        {
            Content = content;
            Position = point;
        }
        public string Content
        {
            get;set;
        }
        public Point Position { get; set; }
        public string Text { get => Content; set => Content=value; }
    }
}
