/*
 * The DTM:Edge command draws a terrain edge using the curve flow and an EdgeBuilder, then asks for
 * the edge kind. The chosen kind sets Kind and moves the edge to that kind's layer from Edges.cfg.
 * The kind selector depends on state: with no axis, a NoKindSelector is used. After an axis is
 * picked through AxisSelected, the selector becomes PreviouslySelectedKind.
 */
namespace RENMEVIO.Commands
{
    public class DrawEdge_cmd : DrawCurve_cmd_base
    {
        DTM.Model.EdgesConfigs EdgesConfigs { get; set; } = DTM.Model.EdgesConfigs.Load(RENMEVIO_Application.AppDataPath + "Edges.cfg");

        [ZwSoft.ZwCAD.Runtime.CommandMethod("DTM:Edge")]
        public static void Run()
        {
            var cmd = new DrawEdge_cmd();

            if (!cmd.Initialize()) return;

            cmd.Evaluate();
        }

        private DrawEdge_cmd() : base()
        {
            kindSelector = new RENMEVIO.UI.ByCommandEdgeKindOrNameSelector();

            builder = new RENMEVIO.Services.EdgeBuilder();

            EditComplete += SelectKind;
            AxisSelected += SetKindSelector;
            KindSelected += MarkEdgeKind;
        }

        /// <summary>
        /// Returns true when the axis layer name contains the current kind's layer name. It needs
        /// both Axis and Kind to be set.
        /// </summary>
        protected bool IsKindSelected() => Axis.Layer.Contains(LayerName);

        /// <summary>
        /// This is evaluated on each access, so it always follows the current Kind.
        /// </summary>
        protected override string LayerName => EdgesConfigs.Config(Kind).AsString("Layer");

        protected virtual string Kind { get; set; }

        protected System.Action<string> KindSelected;

        void MarkEdgeKind(string kind)
        {
            Kind = kind;
            SetAxisLayer();
        }

        void SelectKind()
        {
            if (Axis is null) return;
            if (kindSelector is null) return;

            kindSelector.Ask();

            // A null or empty answer leaves both the kind and the layer unchanged.
            if (!string.IsNullOrEmpty(kindSelector.Kind)) KindSelected?.Invoke(kindSelector.Kind);
        }

        RENMEVIO.UI.IEdgeKindSelector _kindSelector { get; set; }
        protected virtual RENMEVIO.UI.IEdgeKindSelector kindSelector
        {
            get
            {
                // Whenever Axis is null, a fresh NoKindSelector is returned, whatever selector is
                // stored.
                if (Axis is null) return new RENMEVIO.UI.NoKindSelector();
                return _kindSelector;
            }

            set => _kindSelector = value;
        }

        void SetKindSelector(ZwSoft.ZwCAD.DatabaseServices.ObjectId axId) => kindSelector = new RENMEVIO.UI.PreviouslySelectedKind();
    }
}
