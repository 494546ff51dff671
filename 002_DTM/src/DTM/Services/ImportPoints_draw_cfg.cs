/*
 * Typed view over a Config key/value section for the point-drawing settings: template name,
 * attribute names for number and height, whether H comes from an attribute, templates folder and
 * point size. Default returns a new, filled instance on every access.
 */
namespace DTM.Services
{
    using Library;

    public class ImportPoints_draw_cfg : Config
    {
        public ImportPoints_draw_cfg()
            : base("ImportPoints_draw_cfg")
        {
        }

        /// <summary>
        /// Builds the view on top of an existing Config section.
        /// </summary>
        public ImportPoints_draw_cfg(Config cfg)
            : base(cfg)
        {
        }

        public string Point_Template
        {
            get => AsString("Point_Template");
            set => _cfg["Point_Template"] = value;
        }

        public string Number_Attribute
        {
            get => AsString("Number_Attribute");
            set => _cfg["Number_Attribute"] = value;
        }

        public string H_Attribute
        {
            get => AsString("H_Attribute");
            set => _cfg["H_Attribute"] = value;
        }

        public bool H_FromAttribute
        {
            get => AsBool("H_FromAttribute", "T");
            // True is stored as "T" and false as "N". The getter passes "T" to AsBool.
            set => _cfg["H_FromAttribute"] = value ? "T" : "N";
        }

        public string TemplatesPath
        {
            get => AsString("TemplatesPath");
            set => _cfg["TemplatesPath"] = value;
        }

        public double PointSize
        {
            // Reads 0 when the key is absent.
            get => AsDouble("PointSize", 0);
            set => Set("PointSize",value);
        }

        public static ImportPoints_draw_cfg Default =>
          new ImportPoints_draw_cfg() {
              Point_Template = "ZWGeo_Pt",
              Number_Attribute = "Nr",
              H_Attribute = "H",
              H_FromAttribute = true,
              TemplatesPath = "",
              PointSize = 1,
          };
    }
}
