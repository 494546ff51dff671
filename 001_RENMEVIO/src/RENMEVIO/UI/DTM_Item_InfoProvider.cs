/*
 * Builds a text listing of the drawing objects whose ids were given to SetItems. Each read of Text
 * opens a transaction on the active document and turns each id into a model item through
 * RENMEVIO_EntityFactory. It writes one line per item from that item's ToString. The transaction
 * is kept in a field, committed at the end of the read and disposed by the using block.
 */
using DTM.Model;
using System;
using System.Linq;
using System.Text;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace RENMEVIO.UI
{
    public class DTM_Item_InfoProvider : TextProvider
    {
        private ObjectId[] _ids;
        private Transaction _tr;
        /// <summary>
        /// Caps the number of listed items. Ids that the factory cannot turn into an item are not
        /// counted.
        /// </summary>
        private static int MAX_ITEMS_COUNT = 30;

        public string Text
        {
            get
            {
                if (_ids == null) 
                    return "";

                if(_ids.Length == 0) 
                    return "";

                var items = new StringBuilder();

                startTransaction();
                using (_tr)
                {
                    try
                    {
                        var count = 0;

                        foreach(var id in _ids)
                        { 
                            // The "..." line is added only when another id follows the thirtieth
                            // listed item. For example, 35 resolvable ids give 30 lines and then
                            // "...", while exactly 30 give no marker.
                            if (count == MAX_ITEMS_COUNT)
                            {
                                items.Append("..." + Environment.NewLine);
                                break;
                            }
                            var dtm_item = RENMEVIO_EntityFactory.Create(id, _tr);
                            if (dtm_item != null)
                            {
                                string description = dtm_item.ToString();
                                if(count < MAX_ITEMS_COUNT)
                                    items.Append(description + Environment.NewLine);
                                count++;
                            }
                        }
                    }
                    catch (Exception) { }
                    finally
                    {
                        stopTransaction();
                    }
                }

                return items.ToString();
            }
            // Assigning Text has no effect; the content comes only from SetItems.
            set { }
        }
        public void SetItems(ObjectId[] ids)
        {
            _ids = ids;
        }
        private void startTransaction()
        {
            ZwSoft.ZwCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument.Editor.Document;
            _tr = doc.TransactionManager.StartTransaction();

        }
        private void stopTransaction()
        {
            _tr.Commit();
        }

    }
}
