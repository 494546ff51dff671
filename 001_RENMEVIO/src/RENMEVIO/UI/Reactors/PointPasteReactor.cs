/*
 * Writes the NUMER attribute of point blocks created by a paste command. When one of the listed
 * paste commands starts, the reactor clears its list and records every block reference appended
 * while the command runs. When the command ends with blocks recorded, it waits for idle. Then, in
 * one locked transaction, it writes NUMER on each recorded block whose definition is named
 * ZWGEO_PT. A cancelled paste discards the list. PastingStarted and PastingDone are raised around
 * the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.ApplicationServices .Core;
using ZwSoft.ZwCAD.DatabaseServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace RENMEVIO.UI.Reactors
{
    public class PointPasteReactor
    {
        // Events
        public static Action PastingStarted;
        public static Action PastingDone;

        // Dependencies
        private Document doc;
        private Database db;
        /// <summary>
        /// This is true only between the start and the end or cancel of a paste command. Appends
        /// outside that window are ignored.
        /// </summary>
        private bool isPasting = false;

        // Tracking
        private List<ObjectId> pastedBlockIds = new List<ObjectId>();

        // Singleton instance for managing document switching
        private static PointPasteReactor Instance;

        // Supported paste commands
        private static readonly HashSet<string> PasteCommands = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "PASTECLIP", "PASTEBLOCK", "PASTEORIG", "PASTETOORIG"
        };

        private string POINTBLOCKNAME => "ZWGEO_PT";
        private string NUMBERATTRIBUTETAG => "NUMER";


        private string GenerateUniqueNumber()
        { 
                return "*";
        }
        /// <summary>
        /// Initialize calls Disable before each Enable, so handlers are not attached twice.
        /// </summary>
        public void Enable(Document document)
        {
            doc = document;
            db = document.Database;

            doc.CommandWillStart += Doc_CommandWillStart;
            doc.CommandEnded += Doc_CommandEnded;
            doc.CommandCancelled += Doc_CommandCancelled;

            db.ObjectAppended += Db_ObjectAppended;
        }

        public void Disable()
        {
            if (doc != null)
            {
                doc.CommandWillStart -= Doc_CommandWillStart;
                doc.CommandEnded -= Doc_CommandEnded;
                doc.CommandCancelled -= Doc_CommandCancelled;
            }

            if (db != null)
            {
                db.ObjectAppended -= Db_ObjectAppended;
            }
        }

        internal static void Initialize()
        {
            Instance = new PointPasteReactor();
            Instance.Enable(Application.DocumentManager.MdiActiveDocument);

            // Handle document changes
            Application.DocumentManager.DocumentActivated += (s, e) =>
            {
                Instance.Disable();

                Instance.Enable(e.Document);
            };
        }

        // =======================
        // EVENT HANDLERS
        // =======================

        private void Doc_CommandWillStart(object sender, CommandEventArgs e)
        {
            // Command names are matched against the set ignoring case. Other commands leave the
            // state untouched.
            if (PasteCommands.Contains(e.GlobalCommandName))
            {
                PastingStarted?.Invoke();
                isPasting = true;
                pastedBlockIds.Clear();
            }
        }

        private void Db_ObjectAppended(object sender, ObjectEventArgs e)
        {
            if (!isPasting)
                return;

            // Every block reference is kept here, whatever its definition. Filtering by block name
            // waits for the idle pass.
            if (e.DBObject is BlockReference br)
            {
                
                pastedBlockIds.Add(e.DBObject.ObjectId);
                
            }
        }

        private void Doc_CommandEnded(object sender, CommandEventArgs e)
        {
            if (!PasteCommands.Contains(e.GlobalCommandName))
                return;

            isPasting = false;
            PastingDone?.Invoke();
            
            // PointMoveReactor.Suppress is reset when a paste ends, whether or not any blocks were
            // recorded.
            PointMoveReactor.Suppress = false;

            if (pastedBlockIds.Count == 0)
                return;

            // Register Idle event to process after UI ops complete
            Application.Idle += ProcessPastedBlocksOnIdle;
        }

        private void Doc_CommandCancelled(object sender, CommandEventArgs e)
        {
            if (!PasteCommands.Contains(e.GlobalCommandName))
                return;

            isPasting = false;
            PastingDone?.Invoke();
            // The recorded ids are dropped without writing any attribute.
            pastedBlockIds.Clear();
        }

        // =======================
        // IDLE PROCESSING
        // =======================

        private void ProcessPastedBlocksOnIdle(object sender, EventArgs e)
        {
            // Unregister first to avoid double subscription
            Application.Idle -= ProcessPastedBlocksOnIdle;

            try
            {

                using (doc.LockDocument())

                using (var tr = db.TransactionManager.StartTransaction())
                {
                   
                   
                    // Raised inside the transaction and reset in the inner finally, so it is
                    // cleared even if an attribute write throws.
                    PointMoveReactor.Suppress = true;
                    try
                    {
                        foreach (var blockId in pastedBlockIds)
                        {
                            if (blockId.IsErased || !blockId.IsValid)
                                continue;

                            var br = tr.GetObject(blockId, OpenMode.ForRead) as BlockReference;
                            if (br == null)
                                continue;

                            var blockDef = tr.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            // The definition name must equal ZWGEO_PT exactly, with case
                            // significant. Other blocks, erased or invalid ids and non-block
                            // objects are skipped.
                            if (blockDef == null || blockDef.Name != POINTBLOCKNAME)
                                continue;

                            //ustal wartość numeru

                            string NUMER = GenerateUniqueNumber();
                            var zwgeoBlock = new ZWLibrary.Block(br);
                            zwgeoBlock.SetAttributeValue(NUMBERATTRIBUTETAG, NUMER, tr);
                        }

                        tr.Commit();
                    }
                    finally
                    {
                       
                        PointMoveReactor.Suppress = false;
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // The list is cleared whether the pass succeeded or threw, so a failed pass is not
                // repeated.
                pastedBlockIds.Clear();
            }
        }
    }
}
