/*
 * Names the two scale axes, X and Y, as enum values.
 */
namespace DTM.UI.Atrybuty_Wrapper
{
    public enum ScaleAxis
    {
        X, Y
    }
}
