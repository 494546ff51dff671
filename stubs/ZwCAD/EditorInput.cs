// Stand-in for ZWCAD: the editor (ZwSoft.ZwCAD.EditorInput). Prompts are answered from the host's input, line by line
// (see README.md, Start); selection, filters, PointMonitor and jigs work on the in-memory drawing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ZwCAD;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;

namespace ZwSoft.ZwCAD.EditorInput
{
    public enum PromptStatus
    {
        Cancel = -5002,
        Error = -5001,
        Keyword = -5005,
        None = 5000,
        OK = 5100,
    }

    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2,
    }

    [Flags]
    public enum UserInputControls
    {
        GovernedByOrthoMode = 1,
        NullResponseAccepted = 2,
        Accept3dCoordinates = 128,
        AnyBlankTerminatesInput = 512,
        InitialBlankTerminatesInput = 1024,
        GovernedByUCSDetect = 4096,
        UseBasePointElevation = 16384,
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);

    public class KeywordCollection
    {
        private readonly List<KeyValuePair<string, string>> _keywords = new List<KeyValuePair<string, string>>();

        internal KeywordCollection()
        {
        }

        public void Add(string globalName) => Add(globalName, globalName);

        public void Add(string globalName, string localName) => _keywords.Add(new KeyValuePair<string, string>(globalName, localName));

        public string GetDisplayString(bool showNoDefault) => _keywords.Count == 0 ? "" : "[" + string.Join("/", _keywords.Select(k => k.Value)) + "]";

        internal int Count => _keywords.Count;

        // The global name of the keyword the user typed: a global or local name, case-insensitive, or a unique prefix of one.
        internal string Match(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }
            foreach (var k in _keywords)
            {
                if (string.Equals(k.Key, input, StringComparison.OrdinalIgnoreCase) || string.Equals(k.Value, input, StringComparison.OrdinalIgnoreCase))
                {
                    return k.Key;
                }
            }
            var candidates = _keywords
                .Where(k => k.Key.StartsWith(input, StringComparison.OrdinalIgnoreCase) || k.Value.StartsWith(input, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Key)
                .Distinct()
                .ToList();
            return candidates.Count == 1 ? candidates[0] : null;
        }
    }

    public abstract class PromptOptions
    {
        internal PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public bool AppendKeywordsToMessage { get; set; } = true;

        // The prompt line: the message, then "[kw1/kw2]" unless the message already shows its keywords.
        internal string PromptText
        {
            get
            {
                var message = Message ?? "";
                if (AppendKeywordsToMessage && Keywords.Count > 0 && !message.Contains("["))
                {
                    var trimmed = message.TrimEnd();
                    var colon = trimmed.EndsWith(":");
                    if (colon)
                    {
                        trimmed = trimmed.Substring(0, trimmed.Length - 1).TrimEnd();
                    }
                    message = trimmed + " " + Keywords.GetDisplayString(true) + (colon ? ":" : "");
                }
                return message;
            }
        }
    }

    public abstract class PromptEditorOptions : PromptOptions
    {
        internal PromptEditorOptions(string message)
            : base(message)
        {
        }
    }

    public abstract class PromptCornerOptions : PromptEditorOptions
    {
        internal PromptCornerOptions(string message)
            : base(message)
        {
        }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }

        public bool AllowNone { get; set; }

        public bool AllowArbitraryInput { get; set; }
    }

    public sealed class PromptPointOptions : PromptCornerOptions
    {
        public PromptPointOptions(string message)
            : base(message)
        {
        }
    }

    public abstract class PromptNumericalOptions : PromptEditorOptions
    {
        internal PromptNumericalOptions(string message)
            : base(message)
        {
        }

        public bool AllowNegative { get; set; } = true;

        public bool AllowZero { get; set; } = true;

        public bool AllowNone { get; set; }

        public bool UseDefaultValue { get; set; }
    }

    public sealed class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message)
            : base(message)
        {
        }
    }

    public sealed class PromptStringOptions : PromptEditorOptions
    {
        public PromptStringOptions(string message)
            : base(message)
        {
        }

        public bool AllowSpaces { get; set; }
    }

    public sealed class PromptKeywordOptions : PromptEditorOptions
    {
        // The message shows the keywords ("Message [A/B]"); the local names are read from its brackets when they
        // match the global names in number, otherwise the global names serve as local names.
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords)
            : base(messageAndKeywords)
        {
            var globals = (globalKeywords ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var locals = globals;
            var match = Regex.Match(messageAndKeywords ?? "", @"\[([^\]]*)\]");
            if (match.Success)
            {
                var shown = match.Groups[1].Value.Split('/').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
                if (shown.Length == globals.Length)
                {
                    locals = shown;
                }
            }
            for (var i = 0; i < globals.Length; i++)
            {
                Keywords.Add(globals[i], locals[i]);
            }
        }

        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptEntityOptions : PromptEditorOptions
    {
        private readonly List<KeyValuePair<Type, bool>> _allowed = new List<KeyValuePair<Type, bool>>();
        private string _rejectMessage;

        public PromptEntityOptions(string message)
            : base(message)
        {
        }

        public void SetRejectMessage(string message) => _rejectMessage = message;

        /// <summary>
        /// In this stub, classes can be added in any order and the reject message is optional;
        /// AutoCAD throws unless SetRejectMessage was called before AddAllowedClass.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => _allowed.Add(new KeyValuePair<Type, bool>(type, exactMatch));

        internal string RejectMessage => _rejectMessage ?? "Invalid object type.";

        internal bool IsAllowed(Entity entity) => _allowed.Count == 0
            || _allowed.Any(a => a.Value ? entity.GetType() == a.Key : a.Key.IsInstanceOfType(entity));
    }

    public sealed class PromptSelectionOptions
    {
        public PromptSelectionOptions()
        {
        }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public string MessageForAdding { get; set; }

        public string MessageForRemoval { get; set; }

        public bool SingleOnly { get; set; }

        public bool RejectObjectsOnLockedLayers { get; set; }

        public event SelectionTextInputEventHandler KeywordInput;

        internal void OnKeywordInput() => KeywordInput?.Invoke(this, new SelectionTextInputEventArgs());
    }

    public class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs()
        {
        }
    }

    public abstract class JigPromptOptions : PromptOptions
    {
        internal JigPromptOptions()
            : base("")
        {
        }

        public UserInputControls UserInputControls { get; set; }
    }

    public abstract class JigPromptGeometryOptions : JigPromptOptions
    {
        internal JigPromptGeometryOptions()
        {
        }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }

    public sealed class JigPromptPointOptions : JigPromptGeometryOptions
    {
        public JigPromptPointOptions()
        {
        }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult = null)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    public sealed class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value = default, string stringResult = null)
            : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public sealed class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value = 0, string stringResult = null)
            : base(status, stringResult)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public sealed class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId objectId = default, string stringResult = null)
            : base(status, stringResult)
        {
            ObjectId = objectId;
        }

        public ObjectId ObjectId { get; }
    }

    public sealed class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = status == PromptStatus.OK ? value : null;
        }

        // OK with a set when something was selected, Error with null otherwise.
        internal static PromptSelectionResult From(IEnumerable<ObjectId> ids)
        {
            var list = ids.Distinct().ToList();
            return list.Count > 0
                ? new PromptSelectionResult(PromptStatus.OK, new HostSelectionSet(list))
                : new PromptSelectionResult(PromptStatus.Error, null);
        }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    public abstract class SelectionSet
    {
        internal SelectionSet()
        {
        }

        public abstract int Count { get; }

        public abstract ObjectId[] GetObjectIds();
    }

    internal sealed class HostSelectionSet : SelectionSet
    {
        private readonly List<ObjectId> _ids;

        internal HostSelectionSet(List<ObjectId> ids)
        {
            _ids = ids;
        }

        public override int Count => _ids.Count;

        public override ObjectId[] GetObjectIds() => _ids.ToArray();
    }

    public sealed class SelectionFilter
    {
        private readonly TypedValue[] _values;

        public SelectionFilter(TypedValue[] value)
        {
            _values = value ?? new TypedValue[0];
        }

        internal bool Matches(Entity entity) => SelectionFilterEvaluator.Matches(_values, entity);
    }

    public sealed class InputPointContext
    {
        internal InputPointContext(Point3d computedPoint)
        {
            ComputedPoint = computedPoint;
        }

        /// <summary>
        /// Fixed at true in this stub, because a point always comes from typed input; in AutoCAD
        /// this flag reports whether the input point was actually computed.
        /// </summary>
        public bool PointComputed => true;

        public Point3d ComputedPoint { get; }

        public ViewportDraw DrawContext { get; } = new ViewportDraw();
    }

    public sealed class PointMonitorEventArgs : EventArgs
    {
        private readonly StringBuilder _toolTip = new StringBuilder();

        internal PointMonitorEventArgs(InputPointContext context)
        {
            Context = context;
        }

        public InputPointContext Context { get; }

        public void AppendToolTipText(string value) => _toolTip.Append(value);

        internal string ToolTipText => _toolTip.ToString();
    }

    public abstract class Jig
    {
        internal Jig()
        {
        }

        internal abstract SamplerStatus RunSampler(JigPrompts prompts);

        internal abstract bool RunUpdate();
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity)
        {
            Entity = entity;
        }

        protected Entity Entity { get; }

        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        protected abstract bool Update();

        internal override SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);

        internal override bool RunUpdate() => Update();
    }

    public abstract class JigPrompts
    {
        internal JigPrompts()
        {
        }

        public abstract PromptPointResult AcquirePoint(JigPromptPointOptions options);
    }

    // One typed point = one AcquirePoint result.
    internal sealed class HostJigPrompts : JigPrompts
    {
        private readonly Editor _editor;

        internal HostJigPrompts(Editor editor)
        {
            _editor = editor;
        }

        internal PromptStatus LastStatus { get; private set; } = PromptStatus.OK;

        public override PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var message = string.IsNullOrEmpty(options?.Message) ? "Specify point:" : options.PromptText;
            while (true)
            {
                var line = _editor.ReadInput(message, true);
                if (line == null)
                {
                    LastStatus = PromptStatus.Cancel;
                    return new PromptPointResult(PromptStatus.Cancel);
                }
                if (line.Length == 0)
                {
                    LastStatus = PromptStatus.None;
                    return new PromptPointResult(PromptStatus.None);
                }
                if (InputParser.TryParsePoint(line, out var point))
                {
                    LastStatus = PromptStatus.OK;
                    return new PromptPointResult(PromptStatus.OK, point);
                }
                var keyword = options?.Keywords.Match(line);
                if (keyword != null)
                {
                    LastStatus = PromptStatus.Keyword;
                    return new PromptPointResult(PromptStatus.Keyword, default, keyword);
                }
                _editor.WriteLine("Invalid point.");
            }
        }
    }

    public sealed class Editor
    {
        private ObjectId[] _implied = new ObjectId[0];

        internal Editor(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>
        /// Always the identity matrix in this stub, and read-only; AutoCAD returns the drawing's
        /// current UCS and lets a command set it.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem { get; } = Matrix3d.Identity;

        public event PointMonitorEventHandler PointMonitor;

        private Database Database => Document.Database;

        // ---- output ----

        public void WriteMessage(string message) => Host.Active.Write(message);

        internal void WriteLine(string message) => Host.Active.WriteLine(message);

        // ---- input plumbing ----

        // Prints the prompt and reads one line; null = cancelled (ESC or end of input). A point typed where points are
        // accepted first moves the cursor there (PointMonitor).
        internal string ReadInput(string message, bool pointsAccepted)
        {
            var line = Host.Active.ReadLine(message);
            if (line == null || string.Equals(line, "ESC", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (pointsAccepted && InputParser.TryParsePoint(line, out var point))
            {
                MoveCursor(point);
            }
            return line;
        }

        // Raises PointMonitor for the cursor at the point and prints the tooltip text the handlers appended.
        internal void MoveCursor(Point3d point)
        {
            var handler = PointMonitor;
            if (handler == null)
            {
                return;
            }
            var args = new PointMonitorEventArgs(new InputPointContext(point));
            foreach (PointMonitorEventHandler h in handler.GetInvocationList())
            {
                try
                {
                    h(this, args);
                }
                catch (System.Exception e)
                {
                    WriteLine(e.Message);
                }
            }
            var tip = args.ToolTipText.TrimEnd('\r', '\n');
            if (!string.IsNullOrEmpty(tip))
            {
                WriteLine(tip);
            }
        }

        // ---- prompts ----

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                var line = ReadInput(options.PromptText, true);
                if (line == null)
                {
                    return new PromptPointResult(PromptStatus.Cancel);
                }
                if (line.Length == 0)
                {
                    return new PromptPointResult(PromptStatus.None);
                }
                if (InputParser.TryParsePoint(line, out var point))
                {
                    return new PromptPointResult(PromptStatus.OK, point);
                }
                var keyword = options.Keywords.Match(line);
                if (keyword != null)
                {
                    return new PromptPointResult(PromptStatus.Keyword, default, keyword);
                }
                if (options.AllowArbitraryInput)
                {
                    return new PromptPointResult(PromptStatus.Keyword, default, line);
                }
                WriteLine("Point or option keyword required.");
            }
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        public PromptResult GetString(PromptStringOptions options)
        {
            var line = ReadInput(options.PromptText, false);
            if (line == null)
            {
                return new PromptResult(PromptStatus.Cancel);
            }
            if (!options.AllowSpaces)
            {
                var space = line.IndexOf(' ');
                if (space >= 0)
                {
                    line = line.Substring(0, space);
                }
            }
            var keyword = options.Keywords.Match(line);
            return keyword != null ? new PromptResult(PromptStatus.Keyword, keyword) : new PromptResult(PromptStatus.OK, line);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                var line = ReadInput(options.PromptText, false);
                if (line == null)
                {
                    return new PromptResult(PromptStatus.Cancel);
                }
                if (line.Length == 0)
                {
                    return new PromptResult(PromptStatus.None);
                }
                var keyword = options.Keywords.Match(line);
                if (keyword != null)
                {
                    return new PromptResult(PromptStatus.OK, keyword);
                }
                if (options.AllowArbitraryInput)
                {
                    return new PromptResult(PromptStatus.OK, line);
                }
                WriteLine("Invalid option keyword.");
            }
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                var line = ReadInput(options.PromptText, false);
                if (line == null)
                {
                    return new PromptDoubleResult(PromptStatus.Cancel);
                }
                if (line.Length == 0)
                {
                    return new PromptDoubleResult(PromptStatus.None);
                }
                if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    // AllowZero is never checked here, so 0 is accepted even when it is false;
                    // AutoCAD rejects a zero answer and prompts again in that case.
                    if (!options.AllowNegative && value < 0)
                    {
                        WriteLine("Value must be positive.");
                        continue;
                    }
                    return new PromptDoubleResult(PromptStatus.OK, value);
                }
                var keyword = options.Keywords.Match(line);
                if (keyword != null)
                {
                    return new PromptDoubleResult(PromptStatus.Keyword, 0, keyword);
                }
                WriteLine("Requires numeric value.");
            }
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var line = ReadInput(options.PromptText, true);
                if (line == null)
                {
                    return new PromptEntityResult(PromptStatus.Cancel);
                }
                if (line.Length == 0)
                {
                    return new PromptEntityResult(PromptStatus.None);
                }
                if (InputParser.TryParsePoint(line, out var point))
                {
                    var entity = Selector.Pick(Database, point, Selector.PickBox);
                    if (entity == null)
                    {
                        WriteLine("Nothing selected.");
                        continue;
                    }
                    if (!options.IsAllowed(entity))
                    {
                        WriteLine(options.RejectMessage);
                        continue;
                    }
                    return new PromptEntityResult(PromptStatus.OK, entity.ObjectId);
                }
                var keyword = options.Keywords.Match(line);
                if (keyword != null)
                {
                    return new PromptEntityResult(PromptStatus.Keyword, default, keyword);
                }
                WriteLine("Invalid selection.");
            }
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);

        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        // Lines of points (pick), "W x1,y1 x2,y2", "C x1,y1 x2,y2" or "ALL", ended by an empty line; keywords raise KeywordInput.
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            options = options ?? new PromptSelectionOptions();
            var message = string.IsNullOrEmpty(options.MessageForAdding) ? "Select objects:" : options.MessageForAdding;
            var selected = new List<ObjectId>();
            while (true)
            {
                var line = ReadInput(message, true);
                if (line == null)
                {
                    return new PromptSelectionResult(PromptStatus.Cancel, null);
                }
                if (line.Length == 0)
                {
                    break;
                }
                List<Entity> found;
                if (InputParser.TryParsePoint(line, out var point))
                {
                    var entity = Selector.Pick(Database, point, Selector.PickBox);
                    found = entity == null ? new List<Entity>() : new List<Entity> { entity };
                }
                else if (InputParser.TryParseWindow(line, out var mode, out var a, out var b))
                {
                    found = mode == 'W' ? Selector.Window(Database, a, b).ToList() : Selector.Crossing(Database, a, b).ToList();
                }
                else if (string.Equals(line, "ALL", StringComparison.OrdinalIgnoreCase))
                {
                    found = Selector.Candidates(Database).ToList();
                }
                else
                {
                    var keyword = options.Keywords.Match(line);
                    if (keyword != null)
                    {
                        options.OnKeywordInput();
                        continue;
                    }
                    WriteLine("*Invalid selection*");
                    continue;
                }
                var accepted = found.Where(e => filter == null || filter.Matches(e))
                    .Where(e => !options.RejectObjectsOnLockedLayers || !((Database.LayerTable.Find(e.Layer) as LayerTableRecord)?.IsLocked ?? false))
                    .Select(e => e.ObjectId).ToList();
                var added = accepted.Where(id => !selected.Contains(id)).ToList();
                selected.AddRange(added);
                WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} found, {1} total", accepted.Count, selected.Count));
                if (options.SingleOnly && selected.Count > 0)
                {
                    break;
                }
            }
            return PromptSelectionResult.From(selected);
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);

        public PromptSelectionResult SelectAll(SelectionFilter filter) => PromptSelectionResult.From(Selector.Filtered(Selector.Candidates(Database), filter));

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) => SelectCrossingWindow(pt1, pt2, null);

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) => PromptSelectionResult.From(Selector.Filtered(Selector.Crossing(Database, pt1, pt2), filter));

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon) => SelectCrossingPolygon(polygon, null);

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter) => PromptSelectionResult.From(Selector.Filtered(Selector.CrossingPolygon(Database, polygon.Cast<Point3d>().ToList()), filter));

        public PromptSelectionResult SelectImplied() => PromptSelectionResult.From(_implied);

        public void SetImpliedSelection(ObjectId[] selectedObjects) => _implied = selectedObjects?.ToArray() ?? new ObjectId[0];

        internal void ClearImpliedSelection() => _implied = new ObjectId[0];

        // ---- jigs ----

        // One typed point per Sampler call: the point the sampler accepts (OK, or NoChange: the same point again) ends the drag.
        public PromptResult Drag(Jig jig)
        {
            // The jig's Sampler runs only once here and Update at most once; AutoCAD calls Sampler
            // on every cursor move and Update after each OK, until a point is picked or the drag
            // is cancelled.
            var prompts = new HostJigPrompts(this);
            var status = jig.RunSampler(prompts);
            if (status == SamplerStatus.Cancel)
            {
                var last = prompts.LastStatus;
                return new PromptResult(last == PromptStatus.OK ? PromptStatus.Cancel : last);
            }
            if (status == SamplerStatus.OK)
            {
                jig.RunUpdate();
            }
            return new PromptResult(PromptStatus.OK);
        }

        // ---- commands ----

        public void Command(params object[] parameter) => Host.Active.RunNestedCommand(parameter);
    }

    // Parsing of typed input: points "x,y" or "x,y,z" (invariant numbers) and windows "W x1,y1 x2,y2" / "C x1,y1 x2,y2".
    internal static class InputParser
    {
        private const string Number = @"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?";
        private static readonly Regex PointRegex = new Regex(@"^\s*(" + Number + @")\s*,\s*(" + Number + @")\s*(?:,\s*(" + Number + @")\s*)?$");

        internal static bool TryParsePoint(string text, out Point3d point)
        {
            point = Point3d.Origin;
            if (text == null)
            {
                return false;
            }
            var m = PointRegex.Match(text);
            if (!m.Success)
            {
                return false;
            }
            var x = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            var y = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            var z = m.Groups[3].Success ? double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0.0;
            point = new Point3d(x, y, z);
            return true;
        }

        internal static bool TryParseWindow(string text, out char mode, out Point3d a, out Point3d b)
        {
            mode = ' ';
            a = b = Point3d.Origin;
            var parts = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3)
            {
                return false;
            }
            var m = parts[0].ToUpperInvariant();
            if (m != "W" && m != "C")
            {
                return false;
            }
            if (!TryParsePoint(parts[1], out a) || !TryParsePoint(parts[2], out b))
            {
                return false;
            }
            mode = m[0];
            return true;
        }

        internal static string FormatPoint(Point3d p) => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", p.X, p.Y, p.Z);

        internal static string FormatArgument(object value)
        {
            switch (value)
            {
                case null:
                    return "";
                case Point3d p:
                    return FormatPoint(p);
                case Point2d p2:
                    return string.Format(CultureInfo.InvariantCulture, "{0},{1}", p2.X, p2.Y);
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }

    // Entity picking and window/crossing selection on the entities' selection outlines, in 2D.
    internal static class Selector
    {
        /// <summary>
        /// In this stub the value is compared with distances in drawing units, whereas the CAD
        /// PICKBOX variable is a size in screen pixels; it falls back to 3 when the variable cannot
        /// be read.
        /// </summary>
        internal static double PickBox
        {
            get
            {
                try
                {
                    return Convert.ToDouble(ApplicationServices.Core.Application.GetSystemVariable("PICKBOX"), CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                    return 3;
                }
            }
        }

        /// <summary>
        /// Every visible model-space entity counts, wherever the view is; AutoCAD's window,
        /// crossing and pick selections only find objects shown in the current view.
        /// </summary>
        internal static IEnumerable<Entity> Candidates(Database db) => db == null
            ? Enumerable.Empty<Entity>()
            : db.ModelSpaceEntities().Where(e => e.Visible).ToList();

        internal static IEnumerable<ObjectId> Filtered(IEnumerable<Entity> entities, SelectionFilter filter) =>
            entities.Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId);

        private static IList<Point3d> Outline(Entity e)
        {
            try
            {
                return e.SelectionOutline() ?? new List<Point3d>();
            }
            catch (System.Exception)
            {
                return new List<Point3d>();
            }
        }

        // The nearest entity whose outline passes within the pick box of the point; null when none does.
        internal static Entity Pick(Database db, Point3d point, double pickBox)
        {
            Entity best = null;
            var bestDistance = double.MaxValue;
            foreach (var e in Candidates(db))
            {
                var outline = Outline(e);
                if (outline.Count == 0)
                {
                    continue;
                }
                var d = DistanceToOutline(point, outline);
                if (d <= pickBox && d < bestDistance)
                {
                    best = e;
                    bestDistance = d;
                }
            }
            return best;
        }

        internal static IEnumerable<Entity> Window(Database db, Point3d a, Point3d b)
        {
            var box = Box.Of(a, b);
            return Candidates(db).Where(e =>
            {
                var outline = Outline(e);
                return outline.Count > 0 && outline.All(box.Contains);
            });
        }

        internal static IEnumerable<Entity> Crossing(Database db, Point3d a, Point3d b)
        {
            var box = Box.Of(a, b);
            var polygon = new List<Point3d>
            {
                new Point3d(box.MinX, box.MinY, 0), new Point3d(box.MaxX, box.MinY, 0),
                new Point3d(box.MaxX, box.MaxY, 0), new Point3d(box.MinX, box.MaxY, 0),
            };
            return Candidates(db).Where(e => CrossesPolygon(Outline(e), polygon, box.Contains));
        }

        internal static IEnumerable<Entity> CrossingPolygon(Database db, IList<Point3d> polygon)
        {
            if (polygon.Count < 3)
            {
                return Enumerable.Empty<Entity>();
            }
            // Touching the boundary counts as crossing, as for the crossing window.
            return Candidates(db).Where(e => CrossesPolygon(Outline(e), polygon, p => InsidePolygon(p, polygon)
                || polygon.Where((q, j) => DistanceToSegment(p, q, polygon[(j + 1) % polygon.Count]) < 1e-9).Any()));
        }

        private static bool CrossesPolygon(IList<Point3d> outline, IList<Point3d> polygon, Func<Point3d, bool> inside)
        {
            if (outline.Count == 0)
            {
                return false;
            }
            if (outline.Any(inside))
            {
                return true;
            }
            for (var i = 0; i + 1 < outline.Count; i++)
            {
                for (var j = 0; j < polygon.Count; j++)
                {
                    if (SegmentsIntersect(outline[i], outline[i + 1], polygon[j], polygon[(j + 1) % polygon.Count]))
                    {
                        return true;
                    }
                }
            }
            // The polygon lies wholly inside a closed outline.
            return outline.Count > 2 && outline[0] == outline[outline.Count - 1] && InsidePolygon(polygon[0], outline);
        }

        internal static double DistanceToOutline(Point3d p, IList<Point3d> outline)
        {
            if (outline.Count == 1)
            {
                return Distance2d(p, outline[0]);
            }
            var best = double.MaxValue;
            for (var i = 0; i + 1 < outline.Count; i++)
            {
                best = Math.Min(best, DistanceToSegment(p, outline[i], outline[i + 1]));
            }
            return best;
        }

        private static double Distance2d(Point3d a, Point3d b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

        private static double DistanceToSegment(Point3d p, Point3d a, Point3d b)
        {
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            var lengthSquared = dx * dx + dy * dy;
            if (lengthSquared == 0)
            {
                return Distance2d(p, a);
            }
            var t = Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared));
            return Distance2d(p, new Point3d(a.X + t * dx, a.Y + t * dy, 0));
        }

        private static double Cross(Point3d o, Point3d a, Point3d b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);

        private static bool OnSegment(Point3d a, Point3d b, Point3d p) =>
            Math.Min(a.X, b.X) <= p.X && p.X <= Math.Max(a.X, b.X) && Math.Min(a.Y, b.Y) <= p.Y && p.Y <= Math.Max(a.Y, b.Y);

        private static bool SegmentsIntersect(Point3d p1, Point3d p2, Point3d q1, Point3d q2)
        {
            var d1 = Cross(q1, q2, p1);
            var d2 = Cross(q1, q2, p2);
            var d3 = Cross(p1, p2, q1);
            var d4 = Cross(p1, p2, q2);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            {
                return true;
            }
            return (d1 == 0 && OnSegment(q1, q2, p1)) || (d2 == 0 && OnSegment(q1, q2, p2))
                || (d3 == 0 && OnSegment(p1, p2, q1)) || (d4 == 0 && OnSegment(p1, p2, q2));
        }

        internal static bool InsidePolygon(Point3d p, IList<Point3d> polygon)
        {
            var inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                var a = polygon[i];
                var b = polygon[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private struct Box
        {
            internal double MinX;
            internal double MinY;
            internal double MaxX;
            internal double MaxY;

            internal static Box Of(Point3d a, Point3d b) => new Box
            {
                MinX = Math.Min(a.X, b.X),
                MinY = Math.Min(a.Y, b.Y),
                MaxX = Math.Max(a.X, b.X),
                MaxY = Math.Max(a.Y, b.Y),
            };

            internal bool Contains(Point3d p) => p.X >= MinX && p.X <= MaxX && p.Y >= MinY && p.Y <= MaxY;
        }
    }

    // Evaluates a selection filter on an entity: codes 0 (DXF type), 8 (layer) and 70 (flags); the -4 "<AND"/"AND>" brackets
    // add nothing, since every test of the filter must match.
    internal static class SelectionFilterEvaluator
    {
        /// <summary>
        /// Any group code other than 0, 8 and 70 makes the entity fail. A -4 operator such as
        /// "&lt;OR" or "&lt;NOT" is skipped, so all of its tests are still required; AutoCAD
        /// filters honour any DXF code and the OR, NOT and XOR operators.
        /// </summary>
        internal static bool Matches(TypedValue[] values, Entity entity) => values.All(tv => tv.TypeCode == -4 || Test(tv.TypeCode, tv.Value, entity));

        private static bool Test(int code, object value, Entity entity)
        {
            switch (code)
            {
                case 0:
                    return Wildcard.Match(entity.DxfName, Convert.ToString(value, CultureInfo.InvariantCulture));
                case 8:
                    return Wildcard.Match(entity.Layer, Convert.ToString(value, CultureInfo.InvariantCulture));
                case 70:
                    return entity.DxfFlags == Convert.ToInt32(value, CultureInfo.InvariantCulture);
                default:
                    return false;
            }
        }
    }

    // CAD wildcard matching (wcmatch) as far as the plug-in uses it: "*" stands for any text; case-insensitive.
    internal static class Wildcard
    {
        /// <summary>
        /// Only "*" is special here, so "?", "#", "@", "~", brackets and comma-separated
        /// alternatives such as "LINE,ARC" are matched literally, whereas wcmatch treats them as
        /// patterns.
        /// </summary>
        internal static bool Match(string text, string pattern) => pattern != null
            && Regex.IsMatch(text ?? "", "^" + string.Join(".*", pattern.Split('*').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }
}
