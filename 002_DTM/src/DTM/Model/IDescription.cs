/*
 * Declares a DTM item with read-only content and a settable position; Text comes from
 * TextProvider.
 */
namespace DTM.Model
{
    public interface IDescription: IDTM_Item, TextProvider
    {
        string Content
        {
            get;
        }
        Point Position { get; set; }
    }
}
