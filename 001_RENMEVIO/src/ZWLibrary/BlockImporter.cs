using System.IO;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // Brings a block definition from a drawing file into a drawing: the file's model space becomes a block
    // named after the file (without extension). A definition of that name already in the drawing is reused.
    public class BlockImporter
    {
        // blockId receives the definition's id; on failure it is left as it was and the status says why
        public ErrorStatus Import(string dwgPath, Database db, Transaction tr, ref ObjectId blockId)
        {
            var name = Path.GetFileNameWithoutExtension(dwgPath);
            if (string.IsNullOrEmpty(name))
                return ErrorStatus.InvalidInput;

            var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            if (table.Has(name))
            {
                blockId = table[name];
                return ErrorStatus.OK;
            }

            try
            {
                using (var source = new Database(false, true))
                {
                    source.ReadDwgFile(dwgPath, FileOpenMode.OpenForReadAndAllShare, true, "");
                    blockId = db.Insert(name, source, true);
                }
                return ErrorStatus.OK;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception exception)
            {
                return exception.ErrorStatus;
            }
            catch (FileNotFoundException)
            {
                return ErrorStatus.FileNotFound;
            }
            catch (DirectoryNotFoundException)
            {
                return ErrorStatus.FileNotFound;
            }
        }
    }
}
