/*
 * Reports elevation changes of point blocks through the static HChanged event. It reacts to edits
 * of the "H" attribute and to changes in the Z of a block reference's position. Initialize creates
 * the single instance and moves it to each newly activated document. During the idle pass, the
 * static Suppress flag makes both database handlers ignore events, so changes made inside the
 * pass, including those made by HChanged handlers, are not queued again.
 */
using System;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Services;
using RENMEVIO.ImportPoints;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace RENMEVIO.UI.Reactors
{
    class PointElevation : PointByAttributeModified
    {
        public static bool Suppress = false;
        private static PointElevation Instance;

        public static event Action<ElevationChangedEventArgs> HChanged;
        protected override string ATTRIBUTE_TAG => "H";
        public static void Initialize()
        {
            Instance = new PointElevation();
            Instance.Enable(Application.DocumentManager.MdiActiveDocument);
            // Handle document changes
            Application.DocumentManager.DocumentActivated += (s, e) =>
            {
                Instance.Disable();

                Instance.Enable(e.Document);
            };
        }

        public PointElevation()
        {
            AttributeValueModified += OnValueModified;
        }

        protected override void Db_ObjectOpenedForModify(object sender, ObjectEventArgs e)
        {
            if (Suppress)
                return;

            base.Db_ObjectOpenedForModify(sender, e);  //save old value
            // The block's Z is stored as DoubleToString text, in the same map as attribute values
            // but under the block's own id.
            if (e.DBObject is BlockReference br && !oldValues.ContainsKey(br.ObjectId))
                oldValues[br.ObjectId] = DoubleToString.ToString(br.Position.Z);
        }


        protected override void Db_ObjectModified(object sender, ObjectEventArgs e)
        {
            if (Suppress)
                return;
            base.Db_ObjectModified(sender, e);
            if (e.DBObject is BlockReference br)
                AddToModified(br.ObjectId);
        }


        protected override void StartToEvaluate()
        {
            Suppress = true;
        }

        protected override void Completed()
        {
            Suppress = false;
            base.Completed();
        }

        protected override void WasModified(Entity ent, Transaction tr)
        {
            base.WasModified(ent, tr);

            // Z values are compared as formatted strings, so only a change that alters
            // DoubleToString's output raises HChanged. One block can raise it twice in a pass if
            // both its Z and its H attribute changed.
            if (ent is BlockReference br && oldValues.TryGetValue(br.ObjectId, out var oldZ) && oldZ != DoubleToString.ToString(br.Position.Z))
            {
                HChanged?.Invoke(new ElevationChangedEventArgs()
                {
                    BlockId = br.ObjectId,
                    NewValue = br.Position.Z,
                    Transaction = tr
                });
            }

        }

        private void OnValueModified(AttributeChangedEventArgs args)
        {
            // The attribute text is parsed with FromString, and NewValue carries the parsed
            // number.
            double newValue = args.NewValue.FromString();
            double oldValue = args.OldValue.FromString();

            HChanged?.Invoke(new ElevationChangedEventArgs()
            {
                BlockId = args.BlockId,
                NewValue = newValue,
                Transaction = args.Transaction
            });
        }
    }
}
