/*
 * Places a new description at a picked point by running the host's MLEADER command with that
 * point, then styling the entity the command created. Each picked point raises PointSelected,
 * handled by CreateDescription. It compares the drawing's last entity before and after the command
 * to find the new leader, and raises ItemCreated inside an open transaction. FormatDescription
 * handles that event by putting the leader on the description layer.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;
using RENMEVIO.Model;
using RENMEVIO.Services;
using RENMEVIO.Services.ZWCAD;

namespace RENMEVIO.Commands
{
    public class Description_Draw_cmd :
        DTM_Item_draw_cmd
    {
        [CommandMethod("DTM:Description")]
        public static void Run()
        {
            var cmd = new Description_Draw_cmd();
            if (!cmd.Initialize()) return;
            cmd.Evaluate();
        }

        protected Description_Draw_cmd()
            : base(new NoConfigLayerProvider())
        {
            this.PointSelected += this.CreateDescription;
            this.ItemCreated += this.FormatDescription;
            this.builder = new DescriptionBuilder(new Library.Config(""), null);
        }

        protected override PromptPointOptions pxOpts
        {
            get
            {
                return new PromptPointOptions(this.texts.get("IDS_PointToDescribe_prompt"))
                {
                    AllowNone = true,
                    UseBasePoint = false,
                    AllowArbitraryInput = true
                };
            }
        }

        private void CreateDescription(object sender, DTM.Model.Point e)
        {
            ObjectId last = ZwSoft.ZwCAD.Internal.Utils.EntLast();

            using ResultBuffer rb = new ResultBuffer();
            // The leading "._" calls the built-in command by its English name, independent of
            // redefinitions and localisation.
            rb.Add(new TypedValue((int)LispDataType.Text, "._MLEADER"));
            rb.Add(new TypedValue((int)LispDataType.Point3d, e.ToZWPoint3d()));

            this._tr.StartTransaction();
            Cmd.ExecuteSynchronously(rb);
            this._tr.CommitTransaction();

            ObjectId lastAfter = ZwSoft.ZwCAD.Internal.Utils.EntLast();

            // An unchanged last entity means the command was cancelled or created nothing, so no
            // event is raised.
            if (last == lastAfter) return;

            _tr.StartTransaction();
            Entity mleader =
                _tr.Tr.GetObject(lastAfter, OpenMode.ForWrite) as Entity;
            Transaction tr = _tr.Tr;
            // The event carries the open transaction, so handlers can reopen the leader through it
            // before the commit below.
            this.ItemCreated?.Invoke(this, new  EntityEventArgs(mleader, ref tr));

            _tr.CommitTransaction();
        }

        private void FormatDescription(object sender, EntityEventArgs e)
        {
            MLeader mleader = e.tr.GetObject(e.entity.Id,OpenMode.ForWrite) as MLeader;
            string layerName = RENMEVIO_Description.LayernamePrefix;
            // The layer is created only when it is missing.
            if (!Layers.Has(layerName, _tr.Tr))
                layerProvider.GetOrCreate(layerName);
            mleader.Layer = layerName;

        }
    }
}
