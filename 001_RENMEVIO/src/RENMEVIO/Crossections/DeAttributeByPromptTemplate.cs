/*
 * Fills each attribute of a block reference whose definition prompt holds a placeholder: it looks
 * up every attribute's definition by tag, and when the prompt contains ValueRegex as a plain
 * substring, the prompt passed through UpdateValue becomes the text, set through the base class.
 * Tag and Value are reassigned per attribute, so DecorationComplete fires once per matching
 * attribute, and since the prompt is the template, repeated runs rewrite from scratch.
 */
using System;
using System.Linq;
using RENMEVIO.Services;
using DTM_Model = DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZWLibrary;

namespace RENMEVIO.Crossections
{
    internal abstract class DeAttributeByPromptTemplate : DeAttribute
    {
        internal DeAttributeByPromptTemplate(IEntityProvider drawer, Transaction tr) : base(drawer, "", null, tr)
        {

        }

        public override void Decorate()
        {
            BlockReference bloc = (eStore.Entity as BlockReference);
            BlockTableRecord btr = this.Tr.GetObject(bloc.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;

            foreach (ObjectId oid in bloc.AttributeCollection)
            {
                AttributeReference attRef = (this.Tr.GetObject(oid, OpenMode.ForWrite) as AttributeReference);
                this.Tag = attRef.Tag;
                var attDef = BlockTableRecordExtender.GetAttribute(btr, Tag, this.Tr);
                if (attDef.Prompt.Contains(ValueRegex))
                {
                    Value = new DTM_Model.FixedText(this.UpdateValue(attDef.Prompt));
                    base.Decorate();
                }
            }
        }

        protected abstract string ValueRegex { get; }

        protected abstract string UpdateValue(string oldval);
    }
}
