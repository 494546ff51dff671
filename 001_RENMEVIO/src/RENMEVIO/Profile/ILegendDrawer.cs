/*
 * Contracts for profile legend items. The base exposes the item's entities, an optional bounding
 * box and a transform. The legend drawer adds a label and a preview, each with its own optional
 * bounding box and transform.
 */
using System.Collections.Generic;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Profile
{
    public interface ILegendDrawer : ILegend_item_base
    {
        void drawLegend();

        Entity LegendLabel { get; }
        Extents3d? LabelBBox { get; }
        void TransformLabel(Matrix3d matrix);

        Entity LegendPreview { get; set; }
        Extents3d? PreviewBBox { get; }
        void TransformPreview(Matrix3d matrix);
    }

    public interface ILegend_item_base
    {
        List<Entity> LegendItems { get; }
        Extents3d? LegendBBox { get; }
        void TransformLegend(Matrix3d matrix);
    }
}
