using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary.Decorators
{
    // Gives an entity the look of another: layer, colour, linetype (and its scale), lineweight;
    // a text also takes the other's text style, height and attachment (a leader's from its text).
    public static class PropertiesClone
    {
        public static void Format(this Entity target, Entity source)
        {
            if (target == null || source == null)
                return;
            target.Layer = source.Layer;
            target.Color = source.Color;
            target.Linetype = source.Linetype;
            target.LinetypeScale = source.LinetypeScale;
            target.LineWeight = source.LineWeight;
            if (target is MText text)
                FormatText(text, source);
        }

        private static void FormatText(MText target, Entity source)
        {
            if (source is MText text)
            {
                FormatText(target, text);
            }
            else if (source is MLeader leader && leader.ContentType == ContentType.MTextContent)
            {
                using (var leaderText = leader.MText)
                {
                    if (leaderText != null)
                        FormatText(target, leaderText);
                }
            }
        }

        private static void FormatText(MText target, MText source)
        {
            target.TextStyleId = source.TextStyleId;
            target.TextHeight = source.TextHeight;
            target.Attachment = source.Attachment;
        }
    }
}
