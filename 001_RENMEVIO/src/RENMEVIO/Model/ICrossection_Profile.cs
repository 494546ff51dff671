namespace RENMEVIO.Model
{
    /// <summary>
    /// marker of the items drawn in a crossection's profile (frame, profile lines, labels),
    /// which the crossection rescaling stretches
    /// </summary>
    public interface ICrossection_Profile
    {
    }
}
