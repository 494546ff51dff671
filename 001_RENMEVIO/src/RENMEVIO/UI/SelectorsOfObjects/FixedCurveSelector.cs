/*
 * Edge-kind selectors that never prompt: Ask does nothing and Kind returns a constant. A caller
 * can use them wherever an IEdgeKindSelector is expected and the kind is already known.
 */
namespace RENMEVIO.UI
{
    /// <summary>
    /// The base returns an empty Kind, and the two subclasses below override it with fixed kind
    /// names.
    /// </summary>
    public abstract class FixedCurveSelector : IEdgeKindSelector
    {
        public virtual string Kind
        {
            get { return ""; }
        }

        public virtual void Ask()
        { 

        }
    }

    public class FixedAxisKindSelector : FixedCurveSelector 
    {
        public override string Kind
        {
            get { return "Korona"; }
        }
    }

    public class FixedCrossectionKindSelector : FixedCurveSelector
    {
        public override string Kind
        {
            get { return "OsPrzekroju"; }
        }
    }

    /// <summary>
    /// Same shape as NoKindSelector: an empty Kind and no prompt.
    /// </summary>
    public class PreviouslySelectedKind : IEdgeKindSelector
    {
        public string Kind { get { return ""; } }


        public void Ask()
        {
            
        }
    }

    public class NoKindSelector : IEdgeKindSelector
    {
        public string Kind { get { return ""; } }


        public void Ask()
        {
        }
    }
}
