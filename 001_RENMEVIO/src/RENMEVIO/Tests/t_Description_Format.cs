/*
 * Draws one multileader description at a fixed survey point with the style named in the Opis
 * config, and asserts that the stored style has that name. Evaluate resolves the style through
 * ImportMLeaderStyle, builds the leader around the origin and then moves it onto the point.
 * ImportMLeaderStyle takes an existing local style, or builds one from a template drawing by
 * copying properties with Clone and the arrowhead block by wblock cloning.
 */
using System.Linq;
using DTM;
using DTM.Model;
using DTM.Services;
using Library;
using ZWLibrary;
using ZWTests;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Tests
{
    class t_Description_Format : T_TestCase
    {
        public override void Evaluate()
        {
            startTransaction();
            var cfg = new Config_Reader(@"f:\Projects\Profile\RENMEVIO_Tests\bin\Debug\Appdata\ImportDescriptions.cfg", "=");
            // Takes the first Opis section; when none exists an empty Config is used so the reads
            // below still have an object.
            var mleaderConfig = cfg.Configs.Get("Opis").FirstOrDefault() ?? new Config("");

            var textstyleName = mleaderConfig.AsString("Style");
            var db = new DescriptionBuilder(mleaderConfig, tr);
            var pt = new Point(249902.658, 596439.472, 191.222,"1");

            var textstyle = ImportMLeaderStyle(textstyleName);
            var ts = tr.GetObject(textstyle, OpenMode.ForRead) as MLeaderStyle;
            var styleName = ts.Name;

            // Used only as a vector from the origin: building at the origin and displacing by it
            // puts the leader tip on the survey point.
            var vdif = new Point3d(pt.X, pt.Y, pt.H);
            var leaderPoint = Point3d.Origin;
            // The text sits 10 right and 5 up from the tip; after the move it lands at X
            // 249912.658, Y 596444.472.
            var textLocation = leaderPoint + new Vector3d(10, 5, 0);

            var textformat = "P1/S2/[przepust]";
            var format = mleaderConfig.AsString("Format");
            // A configured Format wraps the sample text through its @ marker, so Km @ gives Km
            // P1/S2/[przepust]; with no Format the sample text is used alone.
            if (string.IsNullOrEmpty(format))
                format = textformat;
            else
                format = format.Replace("@", textformat);

            var mtext = new MText();
            mtext.SetDatabaseDefaults();
            mtext.Contents = format;
            mtext.Location = textLocation;
            mtext.Height = 2.5;
            mtext.Attachment = AttachmentPoint.BaseLeft;

            var mleader = new MLeader();
            mleader.SetDatabaseDefaults();
            mleader.ContentType = ContentType.MTextContent;
            mleader.MText = mtext;
            mleader.AddLeaderLine(leaderPoint);
            mleader.MLeaderStyle = textstyle;

            // Added to the drawing inside the test transaction before the transform, so the
            // displacement applies to the stored entity.
            ZWDrawer.Add(mleader, tr);
            mleader.TransformBy(Matrix3d.Displacement(vdif.GetAsVector()));

            tr.Commit();

            // Passes when the lookup or the import yielded a style stored under the configured
            // name.
            ZWAssert.Equals(styleName, textstyleName);
        }

        /// <summary>
        /// Check order: an existing local style is returned as is, an empty name gives the
        /// drawing's current style, a missing template gives ObjectId.Null, and otherwise a new
        /// style is posted under the name, keeping default properties when the template lacks that
        /// name.
        /// </summary>
        public ObjectId ImportMLeaderStyle(string styleName)
        {
            var mainDb = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId retVal = ObjectId.Null;
            var localDict = tr.GetObject(mainDb.MLeaderStyleDictionaryId, OpenMode.ForRead) as DBDictionary;

            if(localDict.Contains(styleName))
                return localDict.GetAt(styleName);

            if(string.IsNullOrEmpty(styleName))
                return mainDb.MLeaderstyle;

            var templateFileName = @"f:\Projects\Profile\RENMEVIO_Tests\bin\Debug\Templates\Descriptions\RENMEVIO_Opisy.dwg";
            if(string.IsNullOrEmpty(templateFileName) || !System.IO.File.Exists(templateFileName))
                return ObjectId.Null;

            var newLocalMLeaderStyle = new MLeaderStyle();

            newLocalMLeaderStyle.Name = styleName;
            // A side database with no default drawing content and no document, disposed after the
            // copy; the template is opened for read and shared.
            using (var xrefDb = new Database(false, true))
            {
                xrefDb.ReadDwgFile(templateFileName, FileOpenMode.OpenForReadAndAllShare, true, string.Empty);
                using (var xrefTr = xrefDb.TransactionManager.StartTransaction())
                {
                    var mleaderStylesDict = xrefTr.GetObject(xrefDb.MLeaderStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    if(mleaderStylesDict.Contains(styleName))
                    {
                        var mleaderStyle = xrefTr.GetObject(mleaderStylesDict.GetAt(styleName), OpenMode.ForRead) as MLeaderStyle;
                        Clone(newLocalMLeaderStyle, mleaderStyle);
                        // the default arrowhead has no block to clone: the new style keeps it
                        if (!mleaderStyle.ArrowSymbolId.IsNull)
                        {
                            var ids = new ObjectIdCollection();
                            ids.Add(mleaderStyle.ArrowSymbolId);

                            var oMap = new IdMapping();
                            // Copies the arrowhead block into the active drawing's block table,
                            // replacing any same-named block; the mapping gives the new id for the
                            // source id.
                            xrefDb.WblockCloneObjects(ids, mainDb.BlockTableId,
                                oMap, DuplicateRecordCloning.Replace, false);
                            ObjectId objId = oMap[ids[0]].Value;
                            newLocalMLeaderStyle.ArrowSymbolId = objId;
                        }
                    }
                    xrefTr.Commit();
                }
            }

            // Adds the style to the active drawing's multileader style dictionary under the name;
            // a new object has no valid ObjectId until it is added.
            newLocalMLeaderStyle.PostMLeaderStyleToDb(mainDb, styleName);

            return newLocalMLeaderStyle.ObjectId;
        }
        /// <summary>
        /// Copies leader, block, landing, text and scale properties from the second style onto the
        /// first; the arrow symbol is set by the caller.
        /// </summary>
        private void Clone(MLeaderStyle style, MLeaderStyle outStyle)
        {
            style.Annotative = outStyle.Annotative;
            style.ArrowSize = outStyle.ArrowSize;
            style.BlockColor = outStyle.BlockColor;
            style.BlockRotation = outStyle.BlockRotation;
            style.BlockConnectionType = outStyle.BlockConnectionType;
            style.BlockScale = outStyle.BlockScale;
            style.BreakSize = outStyle.BreakSize;
            style.DoglegLength = outStyle.DoglegLength;
            style.DrawLeaderOrderType = outStyle.DrawLeaderOrderType;
            style.EnableBlockRotation = outStyle.EnableBlockRotation;
            style.EnableBlockScale = outStyle.EnableBlockScale;
            style.EnableDogleg = outStyle.EnableDogleg;
            style.EnableFrameText = outStyle.EnableFrameText;
            style.EnableLanding = outStyle.EnableLanding;
            style.ExtendLeaderToText = outStyle.ExtendLeaderToText;
            style.FirstSegmentAngleConstraint = outStyle.FirstSegmentAngleConstraint;
            style.LandingGap = outStyle.LandingGap;
            style.LeaderLineColor = outStyle.LeaderLineColor;
            style.LeaderLineType = outStyle.LeaderLineType;
            style.LeaderLineWeight = outStyle.LeaderLineWeight;
            style.MaxLeaderSegmentsPoints = outStyle.MaxLeaderSegmentsPoints;
            style.Scale = outStyle.Scale;
            style.SecondSegmentAngleConstraint = outStyle.SecondSegmentAngleConstraint;
            style.TextAlignAlwaysLeft = outStyle.TextAlignAlwaysLeft;
            style.TextAlignmentType = outStyle.TextAlignmentType;
            style.TextAngleType = outStyle.TextAngleType;
            style.TextAttachmentDirection = outStyle.TextAttachmentDirection;
            style.TextAttachmentType = outStyle.TextAttachmentType;
            style.TextColor = outStyle.TextColor;
            style.TextHeight = outStyle.TextHeight;
            style.ContentType = outStyle.ContentType;
        }
        /// <summary>
        /// Returns the named style of a database, opened for read through the test transaction, or
        /// null when absent.
        /// </summary>
        private MLeaderStyle FindMLeaderStyle(Database db, string styleName)
        {
            var styles = (DBDictionary)tr.GetObject(db.MLeaderStyleDictionaryId, OpenMode.ForRead);
            if(styles.Contains(styleName))
                return (MLeaderStyle)tr.GetObject(styles.GetAt(styleName), OpenMode.ForRead);
            return null;
        }
    }
}
