/*
 * Narrows the drawing's descriptions down to those lying on one axis. Each read of Items loads all
 * descriptions and projects each position onto the axis. A description is kept when its projection
 * lies closer than 0.1 drawing units. The axis id and the transaction must be set before reading,
 * and a null axis gives an empty list.
 */
using DTM.Model;
using DTM.Services;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZWLibrary;

namespace RENMEVIO.Model
{
    public class OnAxisDescriptions : RENMEVIO_Descriptions
    {
        public ObjectId Ax;

        public OnAxisDescriptions() : this(ObjectId.Null, null)
        {
        }

        public OnAxisDescriptions(ObjectId ax, Transaction tr) : base(tr)
        {
            Ax = ax;
        }

        public override List<IDTM_Item> Items
        {
            get
            {
                List<IDTM_Item> list = new List<IDTM_Item>();
                AllDescriptions Reader = new AllDescriptions(Tr);
                List<IDescription> Descriptions = Reader.Descriptions;
                // The descriptions have already been read at this point, so a null axis still pays
                // for the full read before returning the empty list.
                if (Ax.IsNull) return list;
                RENMEVIO_Axis axis = new RENMEVIO_Axis(Ax, Tr, OpenMode.ForRead);
                foreach (IDescription item in Descriptions)
                {
                    RENMEVIO_Description d = item as RENMEVIO_Description;
                    Point entpos = d.Position;
                    // When there is no closest point the description is skipped. For example, a
                    // position 0.05 from its projection is kept, but one exactly 0.1 away is not,
                    // because the test is strictly less than.
                    Point? entprojected = axis.GetClosestPoint(d.Position);
                    if (entprojected.HasValue)
                    {
                        if (entprojected.Value.Distance(entpos) < 0.1)
                        {
                            list.Add(d);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Replaces the transaction that the next Items read uses to open the axis and the
        /// descriptions.
        /// </summary>
        public void OnTransactionStarted(Transaction tr)
        {
            Tr = tr;
        }
    }
}
