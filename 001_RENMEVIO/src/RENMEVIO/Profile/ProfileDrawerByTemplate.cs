/*
 * Builds a profile drawing from a block template. It copies the template into a new block, queues
 * a drawer for each profile item and each template feature, runs them into the copy, inserts the
 * result and decorates it with attribute values. Draw fixes the order: CreateSpace, DrawProfile,
 * Insert, Decorate, then the ProfileDrawn event with the inserted entity. Template lines, MTexts
 * and attribute definitions inside the copy serve as formats, matched to profile items by tag name
 * and vertical position. Subclasses change the axis kind, kilometrage calculator, horizontal-line
 * test and kilometrage labels through the virtual members.
 */
using DTM.Model;
using DTM.Profile;
using DTM.Services;
using Library.Decorable;
using System;
using System.Collections.Generic;
using System.Linq;
using RENMEVIO.Crossections;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ErrorStatus = ZwSoft.ZwCAD.Runtime.ErrorStatus;
using RXObject = ZwSoft.ZwCAD.Runtime.RXObject;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace RENMEVIO.Profile
{
    /// <summary>
    /// rysuje elementy profilu na podstawie parametrów definicji w szablonie
    /// </summary>
    class ProfileDrawerByTemplate: ProfileDrawer
    {
        /// <summary>
        /// Loaded once per instance from the application data folder; it maps each edge kind to the
        /// settings read by the elevation labels.
        /// </summary>
        DTM.Model.EdgesConfigs edgesConfigs { get; set; } = DTM.Model.EdgesConfigs.Load(RENMEVIO_Application.AppDataPath + "Edges.cfg");
        /// <param name="templatePath">ścieżka do szablonu</param>
        public ProfileDrawerByTemplate(string templatePath, DTM.Profile.DrawProfileLog l, IProfileConfig c, Transaction tr):
            base(l,c,tr)
        {
            TemplatePath = templatePath;
        }

        /// <summary>
        /// elementy (osie i powierzchnie do rysowania)
        /// </summary>
        public IProfileItems ProfilItems { get; set; }



        /// <summary>
        /// Rysuje profil
        /// </summary>
        internal override ErrorStatus Draw()
        {
            try
            {
                CreateSpace();
                DrawProfile();
                Insert();
                Decorate();
                // Raised last, and only when every earlier step has succeeded.
                ProfileDrawn?.Invoke(ProfileReference.Entity);
            }
            catch (Exception e)
            {
                log.Error(e);
                // Every exception is logged and reported as a non-OK status instead of being
                // rethrown.
                return (ErrorStatus)337;
            }
            return ErrorStatus.OK;

        }
        private void DrawProfile()
        {
            // Item drawers are queued first, so they run before the feature drawers added below.
            foreach (IProfileItem item in ProfilItems.Items)
            {
                draw(item);
            }
            // Vertical lines are drawn at once rather than queued, before any template element is
            // erased.
            verticalLines();
            horizonatalLines();
            descriptions();
            describeElevations();
            describeKilometrage();
            // Erasing format entities must follow the lookups above, which read those entities
            // while the drawers are created. The queued drawers then run afterwards in insertion
            // order.
            clearTemplate();

            // The progress bar advances one step per queued drawer.
            progressmeter = new ProgressBar("", this._drawers.Count);
            _drawers.ForEach(d =>
            {
                d.Draw();
                progressmeter.Step();
            });
            progressmeter.Stop();
        }
        void descriptions()
        {
            var d = new Descriptions3Drawer(Descriptions, descriptionsKilometrage, this.Definition, Tr, config, log)
            { Format = GetDescriptionTemplate(5.0d / 10.0d) };
            _drawers.Add(d);
        }

        /// <summary>
        /// rysuje poziome AUXCURVE w szablonie koniecznie na końcu rysowania
        /// </summary>
        void horizonatalLines()
        {
            // Computed once and given to each stretcher as the X to stretch to.
            var MaxX = CalMaxX();
            foreach (ObjectId item in Definition)
            {
                // Checking the class on the id avoids opening entities that are not polylines.
                if (item.ObjectClass == RXObject.GetClass(typeof(Polyline)))
                {
                    // Opened for write because the stretcher changes the template polyline.
                    RENMEVIO_Entity ze = RENMEVIO_EntityFactory.Create(item, Tr, OpenMode.ForWrite);
                    
                    if (isTemplateHorizontalLine(ze))
                    {
                        _drawers.Add(new HorizontalLineStretcher(ze.entity as Polyline, Tr, KM_Calculator, MaxX, log));
                    }
                }
            }
        }

        /// <summary>
        /// The base treats other curves as horizontal template lines; the crossection drawer
        /// narrows this to its own horizontal line type.
        /// </summary>
        protected virtual bool isTemplateHorizontalLine(RENMEVIO_Entity e)
        {
            return e is RENMEVIO_OtherCurve;
        }

        private double CalMaxX()
        {
            var pointsOfAxis = new CoordinatesOfAxis(Axis, Tr, KM_Calculator).Points;
            // Axis points are scaled with the config's X and Y factors, each multiplied by 100.
            var projected = new CoordinatesScaler(config.XFactor * 100, config.YFactor * 100).Calculate(pointsOfAxis);
            // The last scaled point gives the X; an axis without points makes Last throw, which
            // Draw catches and logs.
            return projected.Last().X;
        }
        protected virtual IKilometrageCalculator KM_Calculator
        {
            get
            {
                // A new calculator is built from the current Axis on every read.
                return new ByCurve2DKilometrage((new RENMEVIO_Axis(Axis, Tr)));
            }
        }

        private void verticalLines()
        {
            var verticalsDrawer = new AuxVerticalLinesDrawer(Axis, Definition, Tr, KM_Calculator, config, BaseLevel, log) { Format = GetVerticalLineTemplate() };
            verticalsDrawer.Draw();
        }

        /// <summary>
        /// rysuje opisy rzędnych terenu i rzędnych punktów AUXCURVE wzdłuż osi przekroju
        /// </summary>
        void describeElevations()
        {
            // Item may hold a single reference or a list. Handle strings are resolved through
            // ZWObjectId, ObjectIds are used as they are, and other values are skipped.
            foreach (IProfileItem item in ProfilItems.Items)
            {
                var profileItem = item as DTM.Model.ProfileItem;
                if (profileItem.Item != null)
                {
                    var listOfCurvesReferences = profileItem.Item as List<object> ?? new List<object> { profileItem.Item };
                    foreach (object reference in listOfCurvesReferences)
                    {
                        if (reference is string)
                        {
                            describeElevations(profileItem, new ZWObjectId((string)reference).Id);
                        }
                        else if (reference is ObjectId)
                        {
                            describeElevations(profileItem, (ObjectId)reference);
                        }
                    }
                }
            }
        }
        void describeElevations(DTM.Model.ProfileItem profileItem, ObjectId id)
        {
            var crv = RENMEVIO_EntityFactory.Create(id, Tr) as RENMEVIO_Curve;
            ElevationDrawer ed = null;
            if (crv is RENMEVIO_Axis)
            {
                // An axis is labelled along the profile axis itself, not along the referenced id.
                ed = new HLabelAxisDrawer(Axis, Definition, Tr, KM_Calculator, config, log, AxisHLabelsCFG);
            }
            else
            {
                var edge = crv as RENMEVIO_Edge;
                if (edge != null)
                {
                    // This local config shadows the field, which is why the drawer below reads
                    // this.config.
                    var config = edgesConfigs.Config(edge.Kind);
                    // An edge kind without a config gets an empty HLabel.
                    var h = config == null ? "" : config.AsString("HLabel");
                    ed = new HLabelEdgeDrawer(id, EdgesKilometrage, Definition, Tr, cfg: this.config, log: this.log, dcfg: EdgeHLabelsCFG, h);
                }
            }
            // Curves that are neither an axis nor an edge get no elevation labels.
            if (ed == null)
            {
                return;
            }
            // Format may be null when no attribute tag contains the item's name.
            ed.Format = GetAxisDescriptionTemplate(profileItem);
            _drawers.Add(ed);

        }
        MText GetAxisDescriptionTemplate(DTM.Model.ProfileItem profileItem)
        {
            var af = GetCorrespondingAttribute(profileItem);
            if (af == null)
            {
                return null;
            }
            return GetDescriptionTemplate(af);
        }
        AttributeDefinition GetCorrespondingAttribute(DTM.Model.ProfileItem profileItem)
        {
            foreach (var item in Definition.GetAttributes(Tr))
            {
                var attribute = Tr.GetObject(item, OpenMode.ForRead) as AttributeDefinition;
                // This is a substring match: the first attribute whose tag contains the item name
                // wins, so a short name can match a longer tag.
                if (attribute.Tag.Contains(profileItem.Name))
                {
                    return attribute;
                }
            }
            return null;
        }

        protected virtual void describeKilometrage()
        {
            LabelsDrawer kd = new KilometrageLabelsDrawer(Axis, Definition, Tr, KM_Calculator, config, log, KMLabelsCFG);

            var ad = kd.GetAttributeByPrompt("@KMLabel");
            if (ad != null)
            {
                // Without an @KMLabel attribute, the drawer keeps its default format.
                kd.Format = GetDescriptionTemplate(ad.Position.Y);
            }
            _drawers.Add(kd);
        }

        protected MText GetDescriptionTemplate(AttributeDefinition attribute)
        {
            return GetDescriptionTemplate(attribute.Position.Y);
        }
        void clearTemplate()
        {
            foreach (var objectId in Definition)
            {
                // Opened for write so that matching entities can be erased from the copied
                // template.
                var item = RENMEVIO_EntityFactory.Create(objectId, Tr, OpenMode.ForWrite);
                if (item is RENMEVIO_Format)
                {
                    item.entity.Erase();
                }
                if (item is RENMEVIO_CrossectionVerticalLine)
                {
                    // Only vertical lines that start left of X = 0 are erased; the rest stay in
                    // the drawing.
                    if (((item.entity as Curve).StartPoint.X < 0))
                    {
                        item.entity.Erase();
                    }
                }
            }
        }

        protected MText GetDescriptionTemplate(double Y)
        {
            // Scans the template in order and returns the first MText that qualifies.
            foreach (ObjectId item in Definition)
            {
                var t = Tr.GetObject(item, OpenMode.ForRead) as MText;
                if (t != null)
                {
                    Extents3d? realExtents = MTextsRealExtentsCalculator.GetRealExtents3d(new List<MText>() { t });
                    if (realExtents.HasValue)
                    {
                        var re = realExtents.Value;
                        // The test point uses the extents' own centre X, so only the vertical span
                        // decides; for example, extents from Y 0.2 to 0.8 match Y = 0.5.
                        if (re.Contains(new Point3d(re.Center().X, Y, 0)))
                        {
                            return t;
                        }
                    }
                }
            }
            return null;
        }


        protected override void Insert()
        {
            // Attribute values are queued after the reference exists, because each DeAttribute
            // needs ProfileReference.
            base.Insert();
            //umieszczenie wartości dynamicznych bloków
            InitAttributes();
        }
        /// <summary>
        /// wartości atrbytów 
        /// </summary>
        public WybraneAtrybuty Atrybuty { get; set; }
        /// <summary>
        /// umieszcza wartości atrybutów 
        /// </summary>
        protected virtual void InitAttributes()
        {
            // Each value from the interpreter becomes a fixed-text decorable, applied when Draw
            // calls Decorate after Insert.
            foreach (var o in ValuesInterpreter.ReCalcAttributesValues(Atrybuty).Atrybuty)
            {
                decorables.Add(new DeAttribute(ProfileReference, o.Key, new FixedText(o.Value), Tr));
            }
        }
        /// <summary>
        /// interpreter wartości atrybutów 
        /// </summary>
        protected virtual AttributesValuesInterpreter ValuesInterpreter
        {
            get
            {
                // A new interpreter is built on each read, using the current axis.
                return new AttributesValuesInterpreter(config, new RENMEVIO_Axis(Axis, Tr));
            }
        }
        /// <summary>
        /// określa sposób rysowania na podstawie typu elementu profilu
        /// </summary>
        protected virtual void draw(IProfileItem item)
        {
            var profileItem = item as DTM.Model.ProfileItem;
            // Items without a reference produce no drawers.
            if (profileItem.Item == null)
            {
                return;
            }
            var drawers = CreateDrawer(profileItem);
            if (drawers != null)
            {
                _drawers.AddRange(drawers);
            }
        }
        protected virtual List<IProfileItem_Drawer> CreateDrawer(DTM.Model.ProfileItem profileItem)
        {
            var returnDrawers = new List<IProfileItem_Drawer>();
            // The same format line is shared by every reference in the item.
            var format = GetCorrespondingTemplateLine(profileItem);
            // A single handle string gives one drawer, and a list gives one per string or ObjectId
            // entry; other forms give none.
            if (profileItem.Item is string)
            {
                ObjectId referenceid = new ZWObjectId((string)profileItem.Item).Id;
                var drawer = CreateDrawer(profileItem, referenceid, format);
                if(drawer != null)
                {
                    returnDrawers.Add(drawer);
                };
            }
            else if (profileItem.Item is List<object>)
            {
                var ls = profileItem.Item as List<object>;
                foreach (object reference in ls)
                {
                    ObjectId referenceid = ObjectId.Null;
                    if (reference is string)
                    {
                        referenceid = new ZWObjectId((string)reference).Id;
                    }
                    else if (reference is ObjectId)
                    {
                        referenceid = (ObjectId)reference;
                    }
                    // Entries that are neither string nor ObjectId stay Null and are skipped.
                    if (!referenceid.IsNull)
                    {
                        var drawer = CreateDrawer(profileItem, referenceid, format);
                        if (drawer != null)
                        {
                            returnDrawers.Add(drawer);
                        };
                    }
                }
            }
            return returnDrawers;
        }
        IProfileItem_Drawer CreateDrawer(DTM.Model.ProfileItem profileItem, ObjectId id, Entity format)
        {
            var curve = RENMEVIO_EntityFactory.Create(id, Tr) as RENMEVIO_Curve;
            if (curve != null)
            {
                // The crossection-axis case is tried first, so an entity matching both types goes
                // to the crossection drawer; any other curve is drawn as an edge.
                var c = curve as RENMEVIO_CrossectionAxis;
                if (c != null)
                {
                    return CreateDrawer(c, format);
                }

                var a = curve as RENMEVIO_Axis;
                if (a != null)
                {
                    return CreateDrawer(a, format);
                }
                return CreateDrawer(curve, format);
            }
            // Ids that are not curves yield null, which the caller drops.
            return null;
        }
        protected virtual IProfileItem_Drawer CreateDrawer(RENMEVIO_CrossectionAxis ax, Entity format)
        {
            return new CrossectionProfileDrawer(ax.entity.ObjectId, _definition, Tr, KM_Calculator, config, BaseLevel, log)
            { Format = format };
        }
        protected virtual IProfileItem_Drawer CreateDrawer(RENMEVIO_Axis ax, Entity format)
        {
            return new AxisDrawer(ax.entity.ObjectId, _definition, Tr, KM_Calculator, config, BaseLevel, log)
            { Format = format };
        }
        protected virtual IProfileItem_Drawer CreateDrawer(RENMEVIO_Curve cv, Entity format)
        {
            return new EdgeDrawer(cv.entity.ObjectId, EdgesKilometrage, _definition, Tr, config, BaseLevel, log)
            { Format = format };
        }
        Entity GetCorrespondingTemplateLine(DTM.Model.ProfileItem profileItem)
        {
            foreach (var item in Definition.GetAttributes(Tr))
            {
                var attribute = Tr.GetObject(item, OpenMode.ForRead) as AttributeDefinition;
                if (attribute.Tag.Contains(profileItem.Name))
                {
                    // The band reaches one attribute height either side of the insertion Y; for
                    // example, an attribute at Y = 10 with height 2 accepts curves starting
                    // strictly between 8 and 12.
                    double Y = attribute.Position.Y - attribute.Height;//取得属性下边线坐标
                    double Ymax = attribute.Position.Y + attribute.Height;//取得属性上边线坐标
                    foreach (var l in Definition)//在块中查找条线
                    {
                        var li = Tr.GetObject(l, OpenMode.ForRead) as Curve;
                        if (li != null)
                        {//判定线的存在
                            // Only the start point is tested. The first curve in block order that
                            // qualifies is returned; if none does, the search moves on to the next
                            // matching attribute.
                            if (Y < li.StartPoint.Y)
                            {
                                if (li.StartPoint.Y < Ymax)
                                {

                                    return li;
                                }
                            }
                        }

                    }
                }
            }
            return null;
        }



        /// <summary>
        /// Pobiera definicję pionowego AUXCURVE
        /// </summary>
        Entity GetVerticalLineTemplate()
        {
            // Returns the first crossection vertical line in the template, or null when there is
            // none.
            foreach (ObjectId item in Definition)
            {
                var cvl = RENMEVIO_EntityFactory.Create(item, Tr) as RENMEVIO_CrossectionVerticalLine;
                if (cvl != null)
                {
                    return cvl.entity;
                }
            }
            return null;
        }
        /// <summary>
        /// importuje jeżeli jeszcze nie zaimportowany
        /// </summary>
        void CreateSpace()
        {
            // The template block is named after the template file without its extension, so
            // Prof.dwg gives Prof. It is imported only when the drawing lacks that block.
            if (!Blocks.Has(TemplateName))
            {
                ImportTemplate();
            }

            // Checked again because the import can succeed without producing a block of that name.
            if (!Blocks.Has(TemplateName))
            {
                throw new SystemException("Failed to import template: " + TemplatePath); ;
            }

            var ser = Blocks.ByName(TemplateName);
            if (ser == null)
            {
                throw new SystemException("Access to template denied: " + TemplateName);
            }
            // Drawing happens in a new pseudo-anonymous copy named from BlockNamePrefix, so
            // erasures in clearTemplate leave the imported template intact.
            _definition = BlockFactory.CreatePseudoAnonymous(BlockNamePrefix, Tr);
            // Cloning fills the copy that Definition now returns; any non-OK status stops Draw.
            var erro = BlockFactory.Clone(ser, Definition, Tr);
            if (erro != ZwSoft.ZwCAD.Runtime.ErrorStatus.OK)
            {
                throw new SystemException(erro.ToString());
            }
        }

        void ImportTemplate()
        {
            // The template is imported into the active document's database within the drawer's
            // transaction.
            Database database = Application.DocumentManager.MdiActiveDocument.Database;

            ObjectId objId = ObjectId.Null;
            var e = new BlockImporter().Import(TemplatePath, database, Tr, ref objId);
            if (e != ZwSoft.ZwCAD.Runtime.ErrorStatus.OK)
            {
                throw new SystemException(e.ToString());
            }
        }
        /// <summary>
        /// szablon profilu geodezyjnego
        /// </summary>
        public override BlockTableRecord Definition
        {
            get
            {
                return _definition;
            }
        }
        /// <summary>
        /// scieżka pliku szablonu profilu geodezyjnego
        /// </summary>
        string TemplatePath { get; set; }
        /// <summary>
        /// nazwa bloku w projekcie
        /// </summary>
        string TemplateName { get { return System.IO.Path.GetFileNameWithoutExtension(TemplatePath); } }
        /// <summary>
        /// Id obiektu osi
        /// </summary>
        public override ObjectId Axis
        {
            get
            {
                // Returns Null when there are no items, no axis item, or an axis item without a
                // reference.
                if (ProfilItems.Items.Count == 0)
                {
                    return ObjectId.Null;
                }
                if (ProfilItems.Axis == null)
                {
                    return ObjectId.Null;
                }
                var profileItem = ProfilItems.Axis as DTM.Model.ProfileItem;
                if (profileItem.Item == null)
                {
                    return ObjectId.Null;
                }
                // The axis comes from a bare ObjectId, or from the first element of a list when
                // that element is a handle string or an ObjectId; other forms give Null.
                if (profileItem.Item is ObjectId)
                {
                    return (ObjectId)profileItem.Item;
                }
                var ls = profileItem.Item as List<object>;
                if (ls != null && ls.Count > 0)
                {
                    if (ls[0] is string)
                    {
                        return new ZWObjectId((string)ls[0]).Id;
                    }
                    else if (ls[0] is ObjectId)
                    {
                        return (ObjectId)ls[0];
                    }
                }
                return ObjectId.Null;
            }
            // Assignments are ignored here; the crossection drawer overrides the setter to record
            // an axis item.
            set
            {
            }
        }
    }
}
