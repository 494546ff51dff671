/*
 * Lets the user pick several entities and then exposes the description items among them. Select
 * must run first. It stores the raw selection, raises DescriptionSelected for each picked id that
 * the factory turns into a RENMEVIO_Description, and reports whether anything was picked. Items
 * later rebuilds description objects from that stored set and drops every other entity kind.
 */
using System;
using System.Collections.Generic;
using ZWLibrary;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using DTM.Model;

namespace RENMEVIO.Services
{
    class LetUserSelectManyDescriptions : DescriptionSelector, IDTM_ItemsProvider
    {
        public LetUserSelectManyDescriptions(string prompt, string invalidSelectionPrompt="") : base(prompt, invalidSelectionPrompt)
        {
        }
        public List<IDTM_Item> Items {
            get 
            {
                List<IDTM_Item> items = new List<IDTM_Item>();
                foreach (ObjectId id in Selecteditems)
                {
                    var tmp = RENMEVIO_EntityFactory.Create(id) as RENMEVIO_Description;
                    if (tmp != null) items.Add(tmp);
                }
                return items;
            } 
        }

        private ObjectIdCollection Selecteditems { get; set; }

        internal bool Select()
        {
            try
            {
                Selecteditems = SSGet.Select(Prompt);
                // Returns false for an empty selection. It returns true once anything is picked,
                // even if none of the picks is a description.
                if (Selecteditems is null || Selecteditems.Count == 0) return false;

                foreach (var id in Selecteditems)
                {
                    if (RENMEVIO_EntityFactory.Create(id) is RENMEVIO_Description)
                    {
                        DescriptionSelected?.Invoke(id);
                    }
                }
                return true;
            }
            catch (UserBreakError)
            {
                return false;
            }
            catch (Exception ex)
            {
                ZWPrinter.Print(ex);
            }
            return false;
        }
    }
}
