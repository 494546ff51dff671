/*
 * Finds drawing points by plan position. On first use it scans model space once and keeps each
 * block reference that the entity factory turns into a point. Later lookups reuse that cached
 * list. Get returns the first point within 0.01 units in 2D, or null.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using RENMEVIO.Model;
using ZWLibrary;

namespace RENMEVIO.Services.Points
{
    class AllPoints
    {
        private Transaction Tr;

        internal AllPoints(Transaction tr)
        {
            Tr = tr;
        }

        List<RENMEVIO_Point> _points;
        List<RENMEVIO_Point> Points
        {
            get
            {
                // The scan runs once per instance, using the transaction given at construction, so
                // points added afterwards are not seen.
                if (_points == null)
                    Initialize();
                return _points;
            }
        }

        private void Initialize()
        {
            _points = new List<RENMEVIO_Point>();

            BlockTableRecord mSpace = Tr.GetObject(Blocks.ModelSpace(Tr), OpenMode.ForRead) as BlockTableRecord;
            BlockTableRecordEnumerator enumerator = mSpace.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // The class is read from the id before the factory opens anything, so entities
                // that are not block references are skipped without being opened.
                if (enumerator.Current.ObjectClass == RXObject.GetClass(typeof(BlockReference)))
                {
                    if (RENMEVIO_EntityFactory.Create(enumerator.Current, Tr) is RENMEVIO_Point point)
                    {
                        _points.Add(point);
                    }
                }
            }
        }

        internal RENMEVIO_Point Get(DTM.Model.Point px)
        {
            foreach (RENMEVIO_Point p in Points)
            {
                // The test is strictly less than 0.01 in plan, height is ignored, and the first
                // match in model space order wins.
                if (p.Position.Distance2D(px) < 0.01)
                    return p;
            }
            return null;
        }
    }
}
