/*
 * Internal contract with one parameterless Select operation for choosing points.
 */
namespace RENMEVIO.UI
{
    internal interface IPointsSelector
    {
        void Select();
    }
}
