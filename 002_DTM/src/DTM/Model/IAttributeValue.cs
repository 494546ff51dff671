namespace DTM.Model
{
    // The value of a template block's attribute, edited as text.
    public interface IAttributeValue : TextProvider
    {
    }
}
