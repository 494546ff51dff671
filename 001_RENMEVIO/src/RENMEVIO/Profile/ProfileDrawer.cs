/*
 * Provides the base for drawers that build a road profile as a block of items. Subclasses
 * implement Draw and fill _drawers, and Allign then stacks the items and moves legends and
 * previews using their bounding boxes. Insert places a reference to the lazily created block
 * definition in the active space. Settings come from Profile.cfg, which is read once and cached,
 * with built-in defaults for each section that is missing. Decorators are kept in a list and run
 * by Decorate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;
using RENMEVIO.Services;
using Library;
using Library.Decorable;
using DTM.Model;
using DTM.Profile;
using DTM.Services;
using RENMEVIO.Model;


namespace RENMEVIO.Profile
{
    public abstract class ProfileDrawer:IDecorable
    {
        protected List<IProfileItem_Drawer> _drawers = new List<IProfileItem_Drawer>();
        protected DrawProfileLog log;
        protected IProfileConfig config;
        public Action<Entity> ProfileDrawn;
        /// <summary>Reprezentuje profil drogowy w autocad</summary>
        public ProfileDrawer(DrawProfileLog l, IProfileConfig c, Transaction tr)
        {
            log = l;
            config = c;
            this.Tr = tr;
        }
        
        internal abstract ErrorStatus Draw();
        
        public virtual ObjectId Axis{get;set;}
        public ObjectIdCollection Edges { get; set; } = new ObjectIdCollection();
        public IDescriptionsProvider Descriptions { get; set; }
        protected ProgressBar progressmeter;
        protected Transaction Tr { get; set; }
        #region Base level
        public virtual double BaseLevel
        {
            get 
            {
            	return config.BaseLevel; 
           }
        }
        #endregion
        #region Drawing
		/// <summary>
		/// The order matters: previews are shifted by the legend's right edge before allignLegend
		/// moves the legend itself.
		/// </summary>
		protected void Allign()
		{
            allignTopBottom();
            allignLegendPreviews();
            allignLegend();			
		}
		
		protected void allignTopBottom()
		{
			// Starts at 1 because each item is stacked under the one before it, so the first
			// drawer stays where it is.
			for(int i = 1; i < _drawers.Count; i++)
			{
				var item=_drawers[i];
				if(item is ILegend_item_base)
				{
                    // Places the item's top edge on the previous item's bottom edge; for example,
                    // a previous bottom of 200 and an item top of 230 give a move of -30. A
                    // missing box counts as 0.
                    var verticalDisplacement = (_drawers[i - 1].BBox?.MinPoint.Y ?? 0) - (item.BBox?.MaxPoint.Y ?? 0);
					(item as ProfileItem_Drawer_base).AllignVertical(Matrix3d.Displacement(Vector3d.YAxis * verticalDisplacement));
				}
			}
		}
	
		void allignLegendPreviews()
		{
			var legend = LegendBBox;
			var previews = PreviewsBBox;
			if(!legend.HasValue || !previews.HasValue)
				return;
			for(int i = 1; i < _drawers.Count; i++)
			{
				
				if(_drawers[i] is ILegendDrawer prev)
				{
					// Moves each preview right by the legend's right X, so with a legend spanning
					// X 0..50 previews move 50 to the right.
					var Displacement = legend.Value.MaxPoint.X;
					prev.TransformPreview(Matrix3d.Displacement(Vector3d.XAxis * Displacement));
				}
			}
		}
		
		void allignLegend()
		{
			var legend = LegendBBox;
			if(!legend.HasValue)
				return;
			for(int i = 1; i < _drawers.Count; i++)
			{
				
				if(_drawers[i] is ILegend_item_base leg)
				{
					// Moves each legend left by the legend width: for X 0..50 the displacement is
					// -50.
					var Displacement = legend.Value.MinPoint.X - legend.Value.MaxPoint.X;
					leg.TransformLegend(Matrix3d.Displacement(Vector3d.XAxis * Displacement));
				}
			}
		}


		
		
        Extents3d? PreviewsBBox
		{
			get{
				// Unions the preview boxes of the legend drawers from index 1 on, and stays null
				// when none of them has a box.
				Extents3d? ext=null;
				for(int i = 1; i < _drawers.Count; i++)
				{
					if(_drawers[i] is ILegendDrawer ld)
					{
                        var bbox = ld.PreviewBBox;
                        
						if(bbox != null)
						{
							if(ext==null)
							{
								ext = new Extents3d((Point3d)bbox?.MinPoint, (Point3d)bbox?.MaxPoint);
							}
							else
							{
								var grown = ext.Value;
								grown.AddPoint((Point3d)bbox?.MinPoint);
								grown.AddPoint((Point3d)bbox?.MaxPoint);
								ext = grown;
							}
						}
					}
				}
				return ext;
			}
		}

        Extents3d? LegendBBox
        {
            get
            {
                // Same union as PreviewsBBox, but over the legend boxes.
                Extents3d? ext = null;
                for (int i = 1; i < _drawers.Count; i++)
                {
                    if (_drawers[i] is ILegendDrawer ld)
                    {
                        var bbox = ld.LegendBBox;

                        if (bbox != null)
                        {
                            if (ext == null)
                            {
                                ext = new Extents3d((Point3d)bbox?.MinPoint, (Point3d)bbox?.MaxPoint);
                            }
                            else
                            {
                                var grown = ext.Value;
                                grown.AddPoint((Point3d)bbox?.MinPoint);
                                grown.AddPoint((Point3d)bbox?.MaxPoint);
                                ext = grown;
                            }
                        }
                    }
                }
                return ext;
            }
        }
		
		
		protected virtual void Insert()
		{
			// The reference is placed at the origin of the active space.
			var reference = new BlockReference(
                new Point3d(0,0,0),
                Definition.ObjectId);
			var error = new BlockInserter(reference, Space, Tr).Insert();
			if( error != ErrorStatus.OK)
			{
				// On failure the error is logged and ProfileReference is left unset.
				log.ErrorStatus(error);
				return;
			}
			ProfileReference = new FixedEntityProvider(reference);
		}
        public ObjectId Space => Blocks.ActiveSpace();
        internal IEntityProvider ProfileReference { get; set; }
        #region BlockDefinition
        public virtual BlockTableRecord Definition
        {
            get
            {
                // Created once per drawer, with the configured prefix, inside the current
                // transaction.
                if (_definition == null)
                    _definition = BlockFactory.CreatePseudoAnonymous(BlockNamePrefix, Tr);
                return _definition;
            }
        }
        protected BlockTableRecord _definition;
        protected virtual string BlockNamePrefix { get { return ProfileCFG.AsString("BlockNamePrefix"); } }
		protected virtual Config ProfileCFG
		{
			// Uses the first "Profile" section, or the built-in default when that section is
			// absent.
			get{ return configs.Get("Profile").FirstOrDefault() ?? DefaultProfileConfig; }
		}
		
		Config DefaultProfileConfig
		{
			get{return new Config("")
				.Set("BlockNamePrefix", "DTM_Profil_")
				.Set("Layer", "DTM_Profil");}
		}
		
		private Config DefaultAxisConfig
		{
			get{return new Config("")
				.Set("LegendLabel", "Rzedne korony walu");}
		}
		
		private Config DefaultEdgeConfig
		{
			get{return new Config("")
				.Set("LegendLabel", "Rzedne");}
		}
		protected Config DefaultKMConfig
		{
			get{return new Config("")
				.Set("LegendLabel", "odleglosci [m]");}
		}
		#endregion
		
        #region cfgWraper
        private Configs configs
		{
			// The file lives in the application data folder, uses "=" as the key/value separator,
			// and is read only on first access.
			get{ return _cfgs ?? 
				(_cfgs=new Config_Reader(RENMEVIO_Application.AppDataPath+"Profile.cfg", "=").Configs);}
			
		}
		Configs _cfgs;
		
		
		protected Config AxisHLabelsCFG
		{
			get{ return configs.Get("Axis").FirstOrDefault()??DefaultAxisConfig;}
		}
		protected IKilometrageCalculator descriptionsKilometrage 
		{
			// A new calculator is built on every access, from the axis as read at that moment.
			get{ return new ByCurveKilometrage(axis);}
		}
		protected Config EdgeHLabelsCFG
		{
			get{ return configs.Get("Edge").FirstOrDefault()??DefaultEdgeConfig;}
		}
		protected Config KMLabelsCFG => configs.Get("Kilometrage").FirstOrDefault()??DefaultKMConfig;
		protected IKilometrageCalculator EdgesKilometrage
		{
			get{ return new ByCurveAndCrossectionsKilometrage(axis, crossections);}
		}
		protected ICrossectionsProvider crossections
		{
			get
			{
			    // Returns null when there are no descriptions; otherwise it takes cross-sections
			    // from a selection of all entities in the drawing.
			    if(new ProfileDescriptions(Descriptions).Descriptions.Count == 0)
                    return null;
                var axisExtents = (Tr.GetObject(Axis, OpenMode.ForRead) as Entity).GeomExtents;
				
                return new AllCrossections(Tr, SSGet.All());
			}
		}
		protected IAxis axis { get { return new Model.RENMEVIO_Axis(Axis, Tr, OpenMode.ForRead); } }
		#endregion
		#endregion
        /// <summary>
        /// True once Axis has been assigned a non-null id.
        /// </summary>
        public virtual bool IsInitialized => !Axis.IsNull ? true : false;

        #region IDecorable
        public void Decorate()
        {
        	// Runs decorators in the order they were added.
        	foreach(var i in decorables)
        	{
        		i.Decorate();
        	}
        }

        protected List<IDecorable> decorables { get; set; } = new List<IDecorable>();
        internal void Add(IDecorable decorable)
        {
        	decorables.Add(decorable);
        }
        #endregion
    }

}
