/*
 * Wraps a multileader description so its text and first leader point can be read and changed as
 * model values; each change upgrades the leader to write first.
 */
using DTM.Model;
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;


namespace RENMEVIO.Model
{
    public class RENMEVIO_Description : RENMEVIO_Entity, IDescription, TextProvider
    {
        /// <summary>
        /// Matches the layer filter DTM_Description* used when collecting all descriptions.
        /// </summary>
        public static string LayernamePrefix { get { return "DTM_Description"; } }

        public RENMEVIO_Description( ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode) 
        { }
        

        public string Content
        {
            get
            {
                MLeader l = entity as MLeader;
                // Leaders with any other content type read as an empty string.
                if (l.ContentType != ContentType.MTextContent) return "";
                
                return l.MText.Contents;
            }

            set
            {
                MLeader l = entity as MLeader;

                if (!l.IsWriteEnabled) l.UpgradeOpen();

                // Leaders without MText content are left unchanged, with no error.
                if (l.ContentType == ContentType.MTextContent)
                {
                    var m = l.MText;
                    m.Contents = value;
                    // Writes the edited MText back through the leader's property after changing
                    // its contents.
                    l.MText = m;

                    l.RecordGraphicsModified(true);
                }
            }

        }

        public string Text
        {
            get { return Content; }
            set { Content = value; }
        }

        public Point Position
        {
            get
            {
                // Uses the first vertex of leader 0; the model height H comes from Z, and the
                // number is empty.
                var point = (entity as MLeader).GetFirstVertex(0);

                return new DTM.Model.Point(point.X, point.Y, point.Z, "");
            }

            set
            {
                var l = entity as MLeader;

                if (!l.IsWriteEnabled) l.UpgradeOpen();
                var pos = new Point3d(value.X, value.Y, value.H);

                l.SetFirstVertex(0, pos);
                
            }
        }

        public override String ToString()
        {
            return ": " + Content;
        }



    }
}
