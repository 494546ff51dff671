/*
 * Creates description leaders (MLeader with MText) from an IDescription and places them at the
 * description's position. Settings come from a config: "Format" wraps the text, "Style" names the
 * leader style and "Templates" names a template drawing. When a named style is missing from the
 * drawing, it is copied from the template by cloning the current default style and overwriting its
 * settings. The text background format is read from a leader in the template that uses that style
 * and is cached per style name. Every database change goes through the transaction given to the
 * constructor.
 */
using DTM;
using DTM.Model;
using System.Collections.Generic;
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Services
{
    public class DescriptionBuilder : DTM_Item_builder
    {
        private readonly Library.Config config;
        private readonly Transaction _tr;

        protected override string ItemTag()
        {
            return TAG;
        }

        /// <summary>
        /// Cache of template MText per style name, filled by TextFormat.
        /// </summary>
        private Dictionary<string, MText> TextFormats = new Dictionary<string, MText>();

        public DescriptionBuilder(Library.Config cfg, Transaction tr) 
        {         
            config = cfg;
            _tr = tr;
        }

        public static string TAG = "RENMEVIO_Description";

        /// <summary>
        /// The leader is built around the origin, with its leader line ending at the origin and the
        /// text offset by (10, 5). It is added to the drawing and then moved by the position
        /// vector, so the leader tip lands on the description point.
        /// </summary>
        public MLeader Create(IDescription description)
        {
            DTM.Model.Point p = description.Position;
            string content = description.Content;
            Point3d position = new Point3d(p.X, p.Y, p.H);
            var centerPoint = Point3d.Origin;
            var mtxtPoint = centerPoint + new Vector3d(10, 5, 0);

            MText mtext = new MText();

            mtext.SetDatabaseDefaults();
            mtext.Contents = Content(content);
            mtext.Location = mtxtPoint;
            mtext.Attachment = AttachmentPoint.BaseLeft;
    


            // Only background settings are copied from the template text. With no template format,
            // the defaults from SetDatabaseDefaults stay.
            MText format = TextFormat;
            if (format != null)
            {
                mtext.UseBackgroundColor = format.UseBackgroundColor;
                mtext.BackgroundFill = format.BackgroundFill;
                mtext.BackgroundFillColor = format.BackgroundFillColor;
                mtext.BackgroundScaleFactor = format.BackgroundScaleFactor;
                mtext.BackgroundTransparency = format.BackgroundTransparency;  
                
            }

            MLeader tleader = new MLeader();

            tleader.SetDatabaseDefaults();

            tleader.DoglegLength = 0.00001;
            tleader.EnableDogleg = false;
            tleader.ContentType = ContentType.MTextContent; //set this to MTextContent to show the mtext
            tleader.MText = mtext;
            tleader.AddLeaderLine(centerPoint);




            tleader.MLeaderStyle = StyleId();

            // The leader is added before TransformBy, so the move applies to the entity already in
            // the drawing.
            ZWLibrary.ZWDrawer.Add(tleader, _tr);
            tleader.TransformBy(Matrix3d.Displacement(position.GetAsVector()));
            return tleader;

        }

        /// <summary>
        /// Each '@' in the configured format is replaced by the text. For example, the format "Km
        /// @" with the text "1+200" gives "Km 1+200". Without a format, the text is used unchanged.
        /// </summary>
        private string Content(string text)
        {
            string format = config.AsString("Format");
            if (!string.IsNullOrEmpty(format))
                return format.Replace("@", text);
            else
                return text;
        }


        /// <summary>
        /// Style resolution: with no configured name, the drawing's current leader style is used.
        /// Otherwise the named style is used if the dictionary has it. If not, it is imported from
        /// the template. If that import fails, the current style is used.
        /// </summary>
        public ObjectId StyleId()
        {
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            if (string.IsNullOrEmpty(TemplateStyleName))
                return db.MLeaderstyle;

            var leaderStyles = _tr.GetObject(db.MLeaderStyleDictionaryId, OpenMode.ForWrite) as DBDictionary;

            if (leaderStyles.Contains(TemplateStyleName))
            {
                return leaderStyles.GetAt(TemplateStyleName);
            }
            else
            {
                if (Import(TemplatePath, TemplateStyleName) == ErrorStatus.OK)
                {
                    // Style is set by Import, which returns OK only after filling it.
                    return Style.ObjectId;
                }
                else

                { 
                    return db.MLeaderstyle;            
                }
            }
        }

        private string TemplateStyleName => config.AsString("Style");

        
        private MLeaderStyle Style { get; set; }

        /// <summary>
        /// Looks in the template drawing's model space for the first MLeader whose style name
        /// matches, and returns that leader's MText. A match is cached, so the file is read at most
        /// once per name while a match exists. When there is no template file or no match, the
        /// result is null and nothing is cached.
        /// </summary>
        public MText TextFormat 
        {
            get
            {
                if (string.IsNullOrEmpty(TemplateStyleName))
                    return null;

                if (TextFormats.ContainsKey(TemplateStyleName))
                {
                    return TextFormats[TemplateStyleName];
                }


                if (!string.IsNullOrEmpty(TemplatePath) && System.IO.File.Exists(TemplatePath))
                {
                    using (Database db = new Database(false, true))
                    {
                        db.ReadDwgFile(TemplatePath, FileOpenMode.OpenForReadAndAllShare, true, string.Empty);
                        using (var tr = db.TransactionManager.StartTransaction())
                        {
                            var blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                            var blockTableRecord = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                            var enumerator = blockTableRecord.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                var entity = tr.GetObject(enumerator.Current, OpenMode.ForRead) as MLeader;
                                if (entity != null)
                                {
                                    var style = tr.GetObject(entity.MLeaderStyle, OpenMode.ForRead) as MLeaderStyle;
                                    if (string.Equals(style.Name, TemplateStyleName))
                                    {
                                        var format = entity.MText;
                                        TextFormats[TemplateStyleName] = format;
                                        tr.Commit();
                                        return format;
                                    }
                                }
                            }
                        }
                    }
                }
                    return null;
            }
        }
        /// <summary>
        /// Built by joining the templates folder, the "Descriptions" subfolder and the configured
        /// file name.
        /// </summary>
        private string TemplatePath => RENMEVIO_Application.TemplatesPath + "Descriptions\\" + config.AsString("Templates");



        /// <summary>
        /// Steps: clone the drawing's current leader style into the style dictionary, rename and
        /// post the copy, then copy settings from the template style of the same name onto it. The
        /// result is FileNotFound for a missing file, UninitializedObject when the clone has no
        /// valid id, KeyNotFound when the template lacks the style, and OK otherwise.
        /// </summary>
        public ErrorStatus Import(string Path, string styleName)
        {
            if (string.IsNullOrEmpty(Path) || !System.IO.File.Exists(Path))
            {
                return ErrorStatus.FileNotFound;
            }
            ErrorStatus status = ErrorStatus.OK;
            var db = HostApplicationServices.WorkingDatabase;
            ObjectIdCollection Ids = new ObjectIdCollection();
            Ids.Add(db.MLeaderstyle);
            IdMapping iMap = new IdMapping();
            // The clone starts from the current default style. Any setting not copied below keeps
            // that style's value.
            db.DeepCloneObjects(Ids, db.MLeaderStyleDictionaryId, iMap, false);
            ObjectId newObjID = iMap[Ids[0]].Value;
            if (!newObjID.IsValid)
            {

                return ErrorStatus.UninitializedObject;
            }

            Style = _tr.GetObject(newObjID, OpenMode.ForWrite) as MLeaderStyle;
            Style.Name = styleName;
            // The copy is named before the template is read. If the template lacks the style, it
            // is erased further down.
            Style.PostMLeaderStyleToDb(db, styleName);


            using (Database sourceDb = new Database(false, true))
            {
                sourceDb.ReadDwgFile(Path, FileOpenMode.OpenForReadAndAllShare, true, string.Empty);

                using (var tr = sourceDb.TransactionManager.StartTransaction())
                {
                    var leaderStyles = tr.GetObject(sourceDb.MLeaderStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    if (leaderStyles.Contains(styleName))
                    {
                        var outStyle = tr.GetObject(leaderStyles.GetAt(styleName), OpenMode.ForRead) as MLeaderStyle;
                        CloneMLeaderStyle(Style, outStyle);


                        if (outStyle.ArrowSymbolId.IsNull)
                        {
                            // the default arrowhead has no block to clone
                            Style.ArrowSymbolId = ObjectId.Null;
                        }
                        else
                        {
                            ObjectIdCollection arrowIds = new ObjectIdCollection();
                            arrowIds.Add(outStyle.ArrowSymbolId);

                            IdMapping idMap = new IdMapping();
                            // The arrow block is copied from the template into this drawing's
                            // block table, and a block with the same name is replaced. The style
                            // only points to it when the clone gives a valid id.
                            sourceDb.WblockCloneObjects(arrowIds,
                                db.BlockTableId,
                                idMap,
                                DuplicateRecordCloning.Replace,
                                false);
                            ObjectId newArrowId = idMap[arrowIds[0]].Value;
                            if (newArrowId.IsValid)
                            {

                                Style.ArrowSymbolId = newArrowId;
                            }
                        }


                    }
                    else
                    {
                        // no such style in the template: the copy made for it goes
                        Style.Erase();
                        status = ErrorStatus.KeyNotFound;
                    }
                    tr.Commit();
                }
            }

            return status;
        }

        /// <summary>
        /// Copies the listed leader, landing, block and text settings from the template style. The
        /// arrow symbol is handled separately in Import, because it refers to a block in the other
        /// drawing.
        /// </summary>
        private void CloneMLeaderStyle(MLeaderStyle style, MLeaderStyle outStyle)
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


    }
}
