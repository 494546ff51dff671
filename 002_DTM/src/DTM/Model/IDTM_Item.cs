namespace DTM.Model
{
    // Any item of the terrain model (point, axis, description...).
    public interface IDTM_Item
    {
    }
}
