// Stand-in for ZWCAD: the drawing file format of the stand-in. ZWCAD's binary DWG is not modelled; drawings (the host's
// OPEN argument and SAVEAS, Database.ReadDwgFile for templates) are plain XML, readable and writable by hand.
//
// The format. One element per object; every object element may carry handle="hex" (kept on reading and saving; an element
// without one, or with one already taken, gets a fresh handle). Objects refer to one another by NAME (layer, linetype,
// block, multileader style). Numbers use '.', points are "x,y,z" (z may be left out), angles are radians, booleans
// true/false, colours are AutoCAD colour indexes (256 = ByLayer, the default for entities; 0 = ByBlock).
// Attributes left out take the defaults of a new object. Names of elements and attributes are not case-sensitive.
//
//   <Drawing clayer="0" mleaderstyle="Standard">            current layer and multileader style (by name)
//     <Linetype name="DASHED" description="__ __" pattern="A,.5,-.25" />
//     <Layer name="DTM_Axis" color="1" linetype="DASHED" off="false" locked="false" frozen="false" />
//     <RegApp name="ProfileSet" />
//     <Block name="_Dot" origin="0,0,0"> entities </Block>  a block definition
//     <Block name="ZWGEO_PT">
//       <AttributeDefinition tag="NUMER" prompt="Numer" text="" position="0.5,0.5,0" height="1"
//                            rotation="0" verifiable="false" constant="false" invisible="false" />
//       <Line start="-0.5,0,0" end="0.5,0,0" />
//     </Block>
//     <MLeaderStyle name="Opis" arrowBlock="_Dot" arrowSize="1" textHeight="2" doglegLength="2" landingGap="0.5"
//                   enableDogleg="true" textColor="7" contentType="MTextContent" textAttachmentType="AttachmentMiddle" ... />
//           (every MLeaderStyle property, camelCase, enums by name, blockScale "x,y,z"; arrowBlock = block name)
//     <ModelSpace>
//       <Line handle="2B" layer="0" start="0,0,0" end="10,0,0" />
//       <Polyline3d handle="2A" layer="DTM_Axis" closed="false">
//         <Vertex handle="2C" position="0,0,100" />
//         <Vertex position="10,0,101" />
//         <XData app="ProfileSet">
//           <Item code="1000" value="ItemTag=RENMEVIO_Axis" />
//           <Item code="1000" value="BaseKm=0" />
//         </XData>
//       </Polyline3d>
//       <Polyline elevation="0" closed="false"> <Vertex point="0,0" bulge="0" /> <Vertex point="5,0" /> </Polyline>
//       <MText contents="line 1\Pline 2" location="0,0,0" textHeight="2.5" width="0" rotation="0" attachment="TopLeft"
//              backgroundFill="false" useBackgroundColor="false" backgroundFillColor="7" backgroundScaleFactor="1.5" />
//       <BlockReference block="ZWGEO_PT" position="5,5,100" rotation="0" scale="1,1,1">
//         <AttributeReference tag="NUMER" text="1" position="5.5,5.5,100" height="1" />
//       </BlockReference>
//       <MLeader style="Opis" arrowBlock="_Dot" arrowSize="1" doglegLength="2" landingGap="0.5" contentType="MTextContent">
//         <Leader dogleg="1,0,0">
//           <LeaderLine> <Vertex position="5,5,0" /> <Vertex position="15,10,0" /> </LeaderLine>
//         </Leader>
//         <MText contents="Opis" location="15,10,0" textHeight="2" attachment="BaseLeft" />
//       </MLeader>
//     </ModelSpace>
//   </Drawing>
//
// Every entity element takes layer, color, linetype, linetypeScale, lineWeight (enum name) and visible, and an <XData>
// child per application: items are (code, value), the values read as text.
// A <LeaderLine> may also stand directly in <MLeader> (leader 0). Entity layers missing from the layer list are added.
// Missing defaults (layer 0, linetypes ByBlock/ByLayer/Continuous, regapp ACAD, style Standard) are added on reading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    internal static class DrawingFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ----- writing -----

        internal static void Write(Database db, string path)
        {
            var root = new XElement("Drawing",
                new XAttribute("clayer", (db.Clayer.Target as LayerTableRecord)?.Name ?? "0"),
                new XAttribute("mleaderstyle", db.MLeaderStyleDictionary.KeyOf(db.MLeaderstyle.Target) ?? "Standard"));
            foreach (LinetypeTableRecord lt in db.LinetypeTable.Live)
            {
                if (string.Equals(lt.Name, "ByBlock", StringComparison.OrdinalIgnoreCase) || string.Equals(lt.Name, "ByLayer", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // The pattern is kept only as the text given here. A linetype in a DWG stores its
                // dash lengths as separate values, and this format has no field for them.
                root.Add(Element("Linetype", lt, ("name", lt.Name), ("description", NullIfEmpty(lt.Description)), ("pattern", NullIfEmpty(lt.Pattern))));
            }
            foreach (RegAppTableRecord app in db.RegAppTable.Live)
            {
                root.Add(Element("RegApp", app, ("name", app.Name)));
            }
            foreach (LayerTableRecord layer in db.LayerTable.Live)
            {
                root.Add(Element("Layer", layer, ("name", layer.Name), ("color", ColorText(layer.Color)), ("linetype", layer.LinetypeName),
                    ("off", Bool(layer.IsOff)), ("locked", Bool(layer.IsLocked)), ("frozen", Bool(layer.IsFrozen))));
            }
            foreach (BlockTableRecord block in db.BlockTable.Live)
            {
                if (ReferenceEquals(block, db.ModelSpaceRecord))
                {
                    continue;
                }
                var e = Element("Block", block, ("name", block.Name), ("origin", block.Origin == Point3d.Origin ? null : P(block.Origin)));
                e.Add(block.Entities.Where(x => !x.IsErased).Select(WriteEntity));
                root.Add(e);
            }
            foreach (var entry in db.MLeaderStyleDictionary.Live)
            {
                root.Add(WriteStyle(entry.Key, (MLeaderStyle)entry.Value));
            }
            root.Add(new XElement("ModelSpace", db.ModelSpaceEntities().Select(WriteEntity)));
            var doc = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                new XComment(" Drawing of the ZWCAD stand-in (plain XML; format described in stubs/ZwCAD/DatabaseServices.Drawing.cs). "),
                root);
            var settings = new XmlWriterSettings { Indent = true, IndentChars = "  ", Encoding = new System.Text.UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(path, settings))
            {
                doc.Save(writer);
            }
        }

        private static XElement Element(string name, DBObject obj, params (string Name, string Value)[] attributes)
        {
            var e = new XElement(name, new XAttribute("handle", obj.Handle.ToString()));
            foreach (var (n, v) in attributes)
            {
                if (v != null)
                {
                    e.Add(new XAttribute(n, v));
                }
            }
            e.Add(WriteXData(obj));
            return e;
        }

        private static XElement WriteStyle(string key, MLeaderStyle style)
        {
            var e = Element("MLeaderStyle", style, ("name", key));
            if (!string.Equals(style.Name, key, StringComparison.Ordinal))
            {
                e.Add(new XAttribute("styleName", style.Name));
            }
            if (style.ArrowSymbolId.Target is BlockTableRecord arrow)
            {
                e.Add(new XAttribute("arrowBlock", arrow.Name));
            }
            foreach (var property in StyleProperties)
            {
                e.Add(new XAttribute(Camel(property.Name), ValueText(property.GetValue(style))));
            }
            return e;
        }

        private static XElement WriteEntity(Entity entity)
        {
            var e = new XElement(ElementName(entity), new XAttribute("handle", entity.Handle.ToString()));
            Add(e, "layer", entity.Layer);
            Add(e, "color", entity.Color.IsByLayer ? null : ColorText(entity.Color));
            Add(e, "linetype", string.Equals(entity.Linetype, "ByLayer", StringComparison.OrdinalIgnoreCase) ? null : entity.Linetype);
            Add(e, "linetypeScale", entity.LinetypeScale == 1 ? null : D(entity.LinetypeScale));
            Add(e, "lineWeight", entity.LineWeight == LineWeight.ByLayer ? null : entity.LineWeight.ToString());
            Add(e, "visible", entity.Visible ? null : "false");
            switch (entity)
            {
                case Line line:
                    Add(e, "start", P(line.StartPoint));
                    Add(e, "end", P(line.EndPoint));
                    break;
                case Polyline3d polyline:
                    Add(e, "closed", polyline.Closed ? "true" : null);
                    e.Add(polyline.Vertices.Select(WriteEntity));
                    break;
                case PolylineVertex3d vertex:
                    e.Attribute("layer")?.Remove();
                    Add(e, "position", P(vertex.Position));
                    break;
                case Polyline lw:
                    Add(e, "elevation", lw.Elevation == 0 ? null : D(lw.Elevation));
                    Add(e, "closed", lw.Closed ? "true" : null);
                    for (var i = 0; i < lw.Points.Count; i++)
                    {
                        // Only the 2D point and the bulge of each lightweight-polyline vertex are
                        // written. A DWG also keeps a start and an end width per vertex, and
                        // reading here passes 0 for both to AddVertexAt, so widths never survive a
                        // save and reload.
                        var v = new XElement("Vertex", new XAttribute("point", D(lw.Points[i].X) + "," + D(lw.Points[i].Y)));
                        if (lw.Bulges[i] != 0)
                        {
                            v.Add(new XAttribute("bulge", D(lw.Bulges[i])));
                        }
                        e.Add(v);
                    }
                    break;
                case DBText text:
                    if (text is AttributeDefinition definition)
                    {
                        Add(e, "tag", definition.Tag);
                        Add(e, "prompt", definition.Prompt);
                        Add(e, "verifiable", definition.Verifiable ? "true" : null);
                        Add(e, "constant", definition.Constant ? "true" : null);
                        Add(e, "invisible", definition.Invisible ? "true" : null);
                    }
                    if (text is AttributeReference attribute)
                    {
                        Add(e, "tag", attribute.Tag);
                        Add(e, "invisible", attribute.Invisible ? "true" : null);
                    }
                    // For text only the string, position, alignment point, height and rotation are
                    // written, plus the tag and flags of attributes. Text style, width factor,
                    // oblique angle and horizontal or vertical justification, which a DWG keeps
                    // for text, are not part of this format.
                    Add(e, "text", text.TextString);
                    Add(e, "position", P(text.Position));
                    Add(e, "alignmentPoint", text.AlignmentPoint == Point3d.Origin ? null : P(text.AlignmentPoint));
                    Add(e, "height", D(text.Height));
                    Add(e, "rotation", text.Rotation == 0 ? null : D(text.Rotation));
                    break;
                case MText mtext:
                    WriteMText(e, mtext);
                    break;
                case BlockReference reference:
                    Add(e, "block", reference.Name);
                    Add(e, "position", P(reference.Position));
                    Add(e, "rotation", reference.Rotation == 0 ? null : D(reference.Rotation));
                    var s = reference.ScaleFactors;
                    Add(e, "scale", s.X == 1 && s.Y == 1 && s.Z == 1 ? null : D(s.X) + "," + D(s.Y) + "," + D(s.Z));
                    e.Add(reference.Attributes.Where(a => !a.IsErased).Select(WriteEntity));
                    break;
                case MLeader leader:
                    Add(e, "style", leader.MLeaderStyle.Target is MLeaderStyle style
                        ? (style.OwnerObject as DBDictionary)?.KeyOf(style) ?? style.Name
                        : null);
                    Add(e, "contentType", leader.ContentType.ToString());
                    Add(e, "textLocation", P(leader.TextLocation));
                    Add(e, "arrowBlock", (leader.ArrowSymbolId.Target as BlockTableRecord)?.Name);
                    Add(e, "arrowSize", D(leader.ArrowSize));
                    Add(e, "doglegLength", D(leader.DoglegLength));
                    Add(e, "enableDogleg", Bool(leader.EnableDogleg));
                    Add(e, "landingGap", D(leader.LandingGap));
                    Add(e, "enableLanding", Bool(leader.EnableLanding));
                    Add(e, "enableFrameText", leader.EnableFrameText ? "true" : null);
                    for (var i = 0; i < leader.Doglegs.Count; i++)
                    {
                        var l = new XElement("Leader", new XAttribute("dogleg", P(leader.Doglegs[i])));
                        for (var j = 0; j < leader.LineVertices.Count; j++)
                        {
                            if (leader.LineLeader[j] == i)
                            {
                                l.Add(new XElement("LeaderLine", leader.LineVertices[j].Select(p => new XElement("Vertex", new XAttribute("position", P(p))))));
                            }
                        }
                        e.Add(l);
                    }
                    if (leader.Content != null)
                    {
                        var m = new XElement("MText");
                        WriteMText(m, leader.Content);
                        e.Add(m);
                    }
                    break;
            }
            e.Add(WriteXData(entity));
            return e;
        }

        private static void WriteMText(XElement e, MText mtext)
        {
            Add(e, "contents", mtext.Contents);
            Add(e, "location", P(mtext.Location));
            Add(e, "textHeight", D(mtext.TextHeight));
            Add(e, "width", mtext.Width == 0 ? null : D(mtext.Width));
            Add(e, "height", mtext.Height == mtext.ActualHeight ? null : D(mtext.Height));
            Add(e, "rotation", mtext.Rotation == 0 ? null : D(mtext.Rotation));
            Add(e, "attachment", mtext.Attachment.ToString());
            Add(e, "backgroundFill", mtext.BackgroundFill ? "true" : null);
            Add(e, "useBackgroundColor", mtext.UseBackgroundColor ? "true" : null);
            Add(e, "backgroundFillColor", mtext.BackgroundFillColor == null || mtext.BackgroundFillColor.ColorIndex == 7 ? null : ColorText(mtext.BackgroundFillColor));
            Add(e, "backgroundScaleFactor", mtext.BackgroundScaleFactor == 1.5 ? null : D(mtext.BackgroundScaleFactor));
        }

        // One <XData app="..."> per application.
        private static IEnumerable<XElement> WriteXData(DBObject obj)
        {
            var result = new List<XElement>();
            XElement current = null;
            foreach (var item in obj.XDataItems)
            {
                if (item.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                {
                    current = new XElement("XData", new XAttribute("app", Convert.ToString(item.Value, Inv)));
                    result.Add(current);
                }
                else
                {
                    current?.Add(new XElement("Item", new XAttribute("code", item.TypeCode.ToString(Inv)), new XAttribute("value", ValueText(item.Value))));
                }
            }
            return result;
        }

        private static string ElementName(Entity entity) =>
            entity is PolylineVertex3d ? "Vertex" : entity.GetType().Name;

        private static void Add(XElement e, string name, string value)
        {
            if (value != null)
            {
                e.Add(new XAttribute(name, value));
            }
        }

        private static string NullIfEmpty(string s) => string.IsNullOrEmpty(s) ? null : s;

        private static string D(double d) => d.ToString("R", Inv);

        private static string P(Point3d p) => D(p.X) + "," + D(p.Y) + "," + D(p.Z);

        private static string P(Vector3d v) => D(v.X) + "," + D(v.Y) + "," + D(v.Z);

        private static string Bool(bool b) => b ? "true" : "false";

        /// <summary>
        /// Only the colour index is written, and Parse turns a colour back into an index colour
        /// only (ByAci). A DWG can also hold true RGB colours and colour-book colours, and this
        /// format cannot carry them.
        /// </summary>
        private static string ColorText(Color c) => c.ColorIndex.ToString(Inv);

        private static string ValueText(object value)
        {
            switch (value)
            {
                case null:
                    return "";
                case double d:
                    return D(d);
                case Point3d p:
                    return P(p);
                case Color c:
                    return ColorText(c);
                case Scale3d s:
                    return D(s.X) + "," + D(s.Y) + "," + D(s.Z);
                case bool b:
                    return Bool(b);
                default:
                    return Convert.ToString(value, Inv);
            }
        }

        private static string Camel(string name) => char.ToLowerInvariant(name[0]) + name.Substring(1);

        // The plain-storage properties of MLeaderStyle (all but Name and the arrow block id).
        private static readonly PropertyInfo[] StyleProperties = typeof(MLeaderStyle)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(p => p.CanRead && p.CanWrite && p.Name != "Name" && p.PropertyType != typeof(ObjectId))
            .OrderBy(p => p.Name, StringComparer.Ordinal)
            .ToArray();

        // ----- reading -----

        internal static void Read(Database db, string path)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(System.IO.File.ReadAllText(path)); // not Load(path): a path such as "c:/..." would be taken for a URI
            }
            catch (XmlException ex)
            {
                // A binary DWG, as ZWCAD itself reads, is not well-formed XML. It therefore ends
                // here with eFilerError rather than being loaded.
                throw new Runtime.Exception(ErrorStatus.FilerError, "eFilerError: " + path + ": " + ex.Message);
            }
            var root = doc.Root;
            if (root == null || !Is(root, "Drawing"))
            {
                throw new Runtime.Exception(ErrorStatus.FilerError, "eFilerError: " + path + " is not a drawing of the ZWCAD stand-in (root element <Drawing>)");
            }
            new Reader(db, path).Load(root);
        }

        private static bool Is(XElement e, string name) => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase);

        private sealed class Reader
        {
            private readonly Database _db;
            private readonly string _path;

            internal Reader(Database db, string path)
            {
                _db = db;
                _path = path;
            }

            private Runtime.Exception Error(XElement e, string message)
            {
                var line = ((IXmlLineInfo)e).HasLineInfo() ? " (line " + ((IXmlLineInfo)e).LineNumber + ")" : "";
                return new Runtime.Exception(ErrorStatus.FilerError, "eFilerError: " + _path + line + ": " + message);
            }

            internal void Load(XElement root)
            {
                _db.Reset(false);
                _db.PendingHandles = new Dictionary<DBObject, long>();
                try
                {
                    foreach (var e in root.DescendantsAndSelf())
                    {
                        var h = Attr(e, "handle");
                        if (h != null)
                        {
                            if (!Handle.TryParse(h, out var value))
                            {
                                throw Error(e, "bad handle \"" + h + "\"");
                            }
                            _db.Reserve(value);
                        }
                    }
                    var children = root.Elements().ToList();
                    foreach (var e in children.Where(x => Is(x, "Linetype")))
                    {
                        AddRecord(_db.LinetypeTable, e, new LinetypeTableRecord
                        {
                            Name = Required(e, "name"),
                            Description = Attr(e, "description") ?? "",
                            Pattern = Attr(e, "pattern") ?? "",
                        });
                    }
                    foreach (var e in children.Where(x => Is(x, "RegApp")))
                    {
                        AddRecord(_db.RegAppTable, e, new RegAppTableRecord { Name = Required(e, "name") });
                    }
                    foreach (var e in children.Where(x => Is(x, "Layer")))
                    {
                        var layer = new LayerTableRecord
                        {
                            Name = Required(e, "name"),
                            Color = ColorOf(e, "color") ?? Color.FromColorIndex(ColorMethod.ByAci, 7),
                            IsOff = BoolOf(e, "off") ?? false,
                            IsLocked = BoolOf(e, "locked") ?? false,
                            IsFrozen = BoolOf(e, "frozen") ?? false,
                        };
                        var linetype = Attr(e, "linetype");
                        if (linetype != null)
                        {
                            layer.LinetypeObjectId = _db.LinetypeTable.Find(linetype)?.ObjectId
                                ?? (string.Equals(linetype, "Continuous", StringComparison.OrdinalIgnoreCase) ? ObjectId.Null : throw Error(e, "unknown linetype \"" + linetype + "\""));
                        }
                        AddRecord(_db.LayerTable, e, layer);
                    }
                    var blocks = children.Where(x => Is(x, "Block")).ToList();
                    var records = new List<KeyValuePair<XElement, BlockTableRecord>>();
                    foreach (var e in blocks)
                    {
                        var block = new BlockTableRecord { Name = Required(e, "name"), Origin = PointOf(e, "origin") ?? Point3d.Origin };
                        AddRecord(_db.BlockTable, e, block);
                        records.Add(new KeyValuePair<XElement, BlockTableRecord>(e, block));
                    }
                    foreach (var e in children.Where(x => Is(x, "MLeaderStyle")))
                    {
                        ReadStyle(e);
                    }
                    _db.AddDefaults();
                    foreach (var pair in records)
                    {
                        ReadEntities(pair.Key, pair.Value);
                    }
                    foreach (var e in children.Where(x => Is(x, "ModelSpace")))
                    {
                        ReadEntities(e, _db.ModelSpaceRecord);
                    }
                    foreach (var e in children.Where(x => !Is(x, "Linetype") && !Is(x, "RegApp") && !Is(x, "Layer") && !Is(x, "Block")
                        && !Is(x, "MLeaderStyle") && !Is(x, "ModelSpace")))
                    {
                        throw Error(e, "unknown element <" + e.Name.LocalName + ">");
                    }
                    foreach (var layer in _db.AllObjects.OfType<Entity>().Select(x => x.Layer).Distinct(StringComparer.OrdinalIgnoreCase).ToList())
                    {
                        if (!_db.LayerTable.Has(layer))
                        {
                            _db.LayerTable.Add(new LayerTableRecord { Name = layer });
                        }
                    }
                    var clayer = Attr(root, "clayer");
                    if (clayer != null)
                    {
                        _db.Clayer = _db.LayerTable.Find(clayer)?.ObjectId ?? throw Error(root, "unknown current layer \"" + clayer + "\"");
                    }
                    var style = Attr(root, "mleaderstyle");
                    if (style != null)
                    {
                        _db.MLeaderstyle = _db.MLeaderStyleDictionary.Contains(style)
                            ? _db.MLeaderStyleDictionary.GetAt(style)
                            : throw Error(root, "unknown current multileader style \"" + style + "\"");
                    }
                }
                finally
                {
                    _db.PendingHandles = null;
                }
            }

            private void Want(DBObject obj, XElement e)
            {
                if (Handle.TryParse(Attr(e, "handle"), out var value))
                {
                    _db.PendingHandles[obj] = value;
                }
            }

            private void AddRecord(SymbolTable table, XElement e, SymbolTableRecord record)
            {
                if (table.Has(record.Name))
                {
                    throw Error(e, "duplicate name \"" + record.Name + "\"");
                }
                Want(record, e);
                table.Add(record);
                ReadXData(e, record);
            }

            private void ReadStyle(XElement e)
            {
                var key = Required(e, "name");
                var style = new MLeaderStyle { Name = Attr(e, "styleName") ?? key };
                foreach (var property in StyleProperties)
                {
                    var text = Attr(e, Camel(property.Name));
                    if (text != null)
                    {
                        property.SetValue(style, Parse(e, property.PropertyType, text));
                    }
                }
                var arrow = Attr(e, "arrowBlock");
                if (arrow != null)
                {
                    style.ArrowSymbolId = BlockId(e, arrow);
                }
                if (_db.MLeaderStyleDictionary.Contains(key))
                {
                    throw Error(e, "duplicate multileader style \"" + key + "\"");
                }
                Want(style, e);
                _db.MLeaderStyleDictionary.SetAt(key, style);
                ReadXData(e, style);
            }

            private ObjectId BlockId(XElement e, string name) =>
                _db.BlockTable.Find(name)?.ObjectId ?? throw Error(e, "unknown block \"" + name + "\"");

            private void ReadEntities(XElement container, BlockTableRecord owner)
            {
                foreach (var e in container.Elements())
                {
                    owner.AppendEntity(ReadEntity(e));
                }
            }

            private Entity ReadEntity(XElement e)
            {
                Entity entity;
                switch (e.Name.LocalName.ToLowerInvariant())
                {
                    case "line":
                        entity = new Line(PointOf(e, "start") ?? Point3d.Origin, PointOf(e, "end") ?? Point3d.Origin);
                        break;
                    case "polyline3d":
                        var polyline = new Polyline3d { Closed = BoolOf(e, "closed") ?? false };
                        foreach (var v in e.Elements().Where(x => Is(x, "Vertex")))
                        {
                            var vertex = new PolylineVertex3d(PointOf(v, "position") ?? throw Error(v, "vertex without position"));
                            ReadCommon(v, vertex);
                            polyline.AppendVertex(vertex);
                        }
                        entity = polyline;
                        break;
                    case "polyline":
                        var lw = new Polyline { Elevation = DoubleOf(e, "elevation") ?? 0, Closed = BoolOf(e, "closed") ?? false };
                        foreach (var v in e.Elements().Where(x => Is(x, "Vertex")))
                        {
                            var p = PointOf(v, "point") ?? throw Error(v, "vertex without point");
                            lw.AddVertexAt(lw.NumberOfVertices, new Point2d(p.X, p.Y), DoubleOf(v, "bulge") ?? 0, 0, 0);
                        }
                        entity = lw;
                        break;
                    case "attributedefinition":
                        var definition = (AttributeDefinition)ReadText(e, new AttributeDefinition());
                        definition.Tag = Required(e, "tag");
                        definition.Prompt = Attr(e, "prompt") ?? "";
                        definition.Verifiable = BoolOf(e, "verifiable") ?? false;
                        definition.Constant = BoolOf(e, "constant") ?? false;
                        definition.Invisible = BoolOf(e, "invisible") ?? false;
                        entity = definition;
                        break;
                    case "mtext":
                        entity = ReadMText(e);
                        break;
                    case "blockreference":
                        var reference = new BlockReference(PointOf(e, "position") ?? Point3d.Origin, BlockId(e, Required(e, "block")))
                        {
                            Rotation = DoubleOf(e, "rotation") ?? 0,
                            ScaleFactors = ScaleOf(e, "scale") ?? new Scale3d(1),
                        };
                        foreach (var a in e.Elements().Where(x => Is(x, "AttributeReference")))
                        {
                            var attribute = (AttributeReference)ReadText(a, new AttributeReference());
                            attribute.Tag = Required(a, "tag");
                            attribute.Invisible = BoolOf(a, "invisible") ?? false;
                            ReadCommon(a, attribute);
                            reference.AttributeCollection.AppendAttribute(attribute);
                        }
                        entity = reference;
                        break;
                    case "mleader":
                        entity = ReadLeader(e);
                        break;
                    default:
                        throw Error(e, "unknown entity <" + e.Name.LocalName + ">");
                }
                ReadCommon(e, entity);
                if (entity is Polyline3d owner)
                {
                    owner.Vertices.ForEach(v => v.Layer = owner.Layer);
                }
                return entity;
            }

            private void ReadCommon(XElement e, Entity entity)
            {
                Want(entity, e);
                entity.Layer = Attr(e, "layer") ?? entity.Layer;
                entity.Color = ColorOf(e, "color") ?? entity.Color;
                entity.Linetype = Attr(e, "linetype") ?? entity.Linetype;
                entity.LinetypeScale = DoubleOf(e, "linetypeScale") ?? entity.LinetypeScale;
                var weight = Attr(e, "lineWeight");
                if (weight != null)
                {
                    entity.LineWeight = (LineWeight)Parse(e, typeof(LineWeight), weight);
                }
                entity.Visible = BoolOf(e, "visible") ?? true;
                ReadXData(e, entity);
            }

            private DBText ReadText(XElement e, DBText text)
            {
                text.TextString = Attr(e, "text") ?? "";
                text.Position = PointOf(e, "position") ?? Point3d.Origin;
                text.AlignmentPoint = PointOf(e, "alignmentPoint") ?? Point3d.Origin;
                text.Height = DoubleOf(e, "height") ?? text.Height;
                text.Rotation = DoubleOf(e, "rotation") ?? 0;
                return text;
            }

            private MText ReadMText(XElement e)
            {
                var mtext = new MText
                {
                    Contents = Attr(e, "contents") ?? "",
                    Location = PointOf(e, "location") ?? Point3d.Origin,
                    TextHeight = DoubleOf(e, "textHeight") ?? 2.5,
                    Width = DoubleOf(e, "width") ?? 0,
                    Rotation = DoubleOf(e, "rotation") ?? 0,
                    BackgroundFill = BoolOf(e, "backgroundFill") ?? false,
                    UseBackgroundColor = BoolOf(e, "useBackgroundColor") ?? false,
                    BackgroundScaleFactor = DoubleOf(e, "backgroundScaleFactor") ?? 1.5,
                };
                var height = DoubleOf(e, "height");
                if (height != null)
                {
                    mtext.Height = height.Value;
                }
                var attachment = Attr(e, "attachment");
                if (attachment != null)
                {
                    mtext.Attachment = (AttachmentPoint)Parse(e, typeof(AttachmentPoint), attachment);
                }
                mtext.BackgroundFillColor = ColorOf(e, "backgroundFillColor") ?? mtext.BackgroundFillColor;
                return mtext;
            }

            private MLeader ReadLeader(XElement e)
            {
                var leader = new MLeader();
                var styleName = Attr(e, "style");
                if (styleName != null)
                {
                    leader.MLeaderStyle = _db.MLeaderStyleDictionary.Contains(styleName)
                        ? _db.MLeaderStyleDictionary.GetAt(styleName)
                        : throw Error(e, "unknown multileader style \"" + styleName + "\"");
                }
                else
                {
                    leader.MLeaderStyle = _db.MLeaderstyle;
                }
                var style = leader.MLeaderStyle.Target as MLeaderStyle;
                leader.ArrowSymbolId = Attr(e, "arrowBlock") is string arrow ? BlockId(e, arrow) : style?.ArrowSymbolId ?? ObjectId.Null;
                leader.ArrowSize = DoubleOf(e, "arrowSize") ?? style?.ArrowSize ?? leader.ArrowSize;
                leader.DoglegLength = DoubleOf(e, "doglegLength") ?? style?.DoglegLength ?? leader.DoglegLength;
                leader.EnableDogleg = BoolOf(e, "enableDogleg") ?? style?.EnableDogleg ?? leader.EnableDogleg;
                leader.LandingGap = DoubleOf(e, "landingGap") ?? style?.LandingGap ?? leader.LandingGap;
                leader.EnableLanding = BoolOf(e, "enableLanding") ?? style?.EnableLanding ?? leader.EnableLanding;
                leader.EnableFrameText = BoolOf(e, "enableFrameText") ?? style?.EnableFrameText ?? false;
                var content = Attr(e, "contentType");
                leader.ContentType = content != null ? (ContentType)Parse(e, typeof(ContentType), content) : ContentType.MTextContent;
                var mtextElement = e.Elements().FirstOrDefault(x => Is(x, "MText"));
                var textLocation = PointOf(e, "textLocation");
                if (mtextElement != null)
                {
                    var mtext = ReadMText(mtextElement);
                    if (textLocation != null && PointOf(mtextElement, "location") == null)
                    {
                        mtext.Location = textLocation.Value;
                    }
                    leader.MText = mtext;
                }
                else if (textLocation != null)
                {
                    leader.TextLocation = textLocation.Value;
                }
                foreach (var child in e.Elements())
                {
                    if (Is(child, "Leader"))
                    {
                        var index = leader.AddLeader();
                        leader.Doglegs[index] = (VectorOf(child, "dogleg") ?? Vector3d.XAxis).GetNormal();
                        foreach (var line in child.Elements().Where(x => Is(x, "LeaderLine")))
                        {
                            AddLine(leader, index, line);
                        }
                    }
                    else if (Is(child, "LeaderLine"))
                    {
                        AddLine(leader, leader.Doglegs.Count == 0 ? leader.AddLeader() : 0, child);
                    }
                    else if (!Is(child, "MText") && !Is(child, "XData"))
                    {
                        throw Error(child, "unknown element <" + child.Name.LocalName + "> in <MLeader>");
                    }
                }
                return leader;
            }

            private void AddLine(MLeader leader, int leaderIndex, XElement line)
            {
                var vertices = line.Elements().Where(x => Is(x, "Vertex"))
                    .Select(v => PointOf(v, "position") ?? throw Error(v, "vertex without position"))
                    .ToList();
                if (vertices.Count == 0)
                {
                    throw Error(line, "leader line without vertices");
                }
                leader.LineLeader.Add(leaderIndex);
                leader.LineVertices.Add(vertices);
            }

            private void ReadXData(XElement e, DBObject obj)
            {
                var values = new List<TypedValue>();
                foreach (var x in e.Elements().Where(x => Is(x, "XData")))
                {
                    var app = Required(x, "app");
                    values.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, app));
                    foreach (var item in x.Elements())
                    {
                        if (!Is(item, "Item"))
                        {
                            throw Error(item, "unknown element <" + item.Name.LocalName + "> in <XData>");
                        }
                        var code = (int)Parse(item, typeof(int), Required(item, "code"));
                        var text = Attr(item, "value") ?? item.Value;
                        // Every XData value is stored as a string, whatever its group code.
                        // Reading a DWG gives typed values instead, such as a double for code 1040
                        // or a short for code 1070. Code that casts such an item's Value to a
                        // number works on a real drawing but fails on one read here.
                        values.Add(new TypedValue(code, text));
                    }
                    if (!_db.RegAppTable.Has(app))
                    {
                        _db.RegAppTable.Add(new RegAppTableRecord { Name = app });
                    }
                }
                if (values.Count > 0)
                {
                    obj.XData = new ResultBuffer(values.ToArray());
                }
            }

            // ----- attribute values -----

            private static string Attr(XElement e, string name) =>
                e.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;

            private string Required(XElement e, string name) =>
                Attr(e, name) ?? throw Error(e, "<" + e.Name.LocalName + "> needs " + name + "=\"...\"");

            private double? DoubleOf(XElement e, string name) => Attr(e, name) is string s ? (double?)(double)Parse(e, typeof(double), s) : null;

            private bool? BoolOf(XElement e, string name) => Attr(e, name) is string s ? (bool?)(bool)Parse(e, typeof(bool), s) : null;

            private Point3d? PointOf(XElement e, string name) => Attr(e, name) is string s ? (Point3d?)ParsePoint(e, s) : null;

            private Vector3d? VectorOf(XElement e, string name) => PointOf(e, name)?.GetAsVector();

            private Scale3d? ScaleOf(XElement e, string name) => Attr(e, name) is string s ? (Scale3d?)(Scale3d)Parse(e, typeof(Scale3d), s) : null;

            private Color ColorOf(XElement e, string name) => Attr(e, name) is string s ? (Color)Parse(e, typeof(Color), s) : null;

            private Point3d ParsePoint(XElement e, string text)
            {
                var parts = text.Split(',');
                if (parts.Length < 2 || parts.Length > 3)
                {
                    throw Error(e, "bad point \"" + text + "\" (x,y or x,y,z)");
                }
                var v = parts.Select(p => (double)Parse(e, typeof(double), p)).ToArray();
                return new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0);
            }

            private object Parse(XElement e, Type type, string text)
            {
                text = text.Trim();
                try
                {
                    if (type == typeof(double))
                    {
                        return double.Parse(text, NumberStyles.Float, Inv);
                    }
                    if (type == typeof(int))
                    {
                        return int.Parse(text, NumberStyles.Integer, Inv);
                    }
                    if (type == typeof(bool))
                    {
                        switch (text.ToLowerInvariant())
                        {
                            case "true":
                                return true;
                            case "false":
                                return false;
                        }
                        throw new FormatException();
                    }
                    if (type.IsEnum)
                    {
                        return Enum.Parse(type, text, true);
                    }
                    if (type == typeof(Color))
                    {
                        return Color.FromColorIndex(ColorMethod.ByAci, short.Parse(text, Inv));
                    }
                    if (type == typeof(Scale3d))
                    {
                        var parts = text.Split(',').Select(p => double.Parse(p, NumberStyles.Float, Inv)).ToArray();
                        return parts.Length == 3 ? new Scale3d(parts[0], parts[1], parts[2]) : throw new FormatException();
                    }
                }
                catch (System.Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is Runtime.Exception)
                {
                    throw Error(e, "bad " + type.Name + " value \"" + text + "\"");
                }
                throw Error(e, "unsupported value type " + type.Name);
            }
        }
    }
}
