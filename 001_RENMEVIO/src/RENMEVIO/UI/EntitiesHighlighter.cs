/*
 * Highlights the listed entities on Decorate and removes the highlight on UnDecorate, each pass
 * inside the base class's write transaction.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public class EntitiesHighlighter: EntitesDecorator
    {
        public EntitiesHighlighter(List<ObjectId> items): base(items)
        {
        }

        protected override void Decorate(Entity ent)
        {
            ent.Highlight();
        }

        protected override void UnDecorate(Entity ent)
        {
            ent.Unhighlight();
        }

    }
}
