/*
 * Contract with an Ask operation and a string Kind property for an edge kind.
 */
namespace RENMEVIO.UI
{
    public interface IEdgeKindSelector
    {
        string Kind { get; }
        void Ask();
    }
}
