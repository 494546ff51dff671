/*
 * Carries the path of a data file whose import failed.
 */
namespace DTM.Services
{
   public class FailedToImportDataEventArgs
    {
      public string DataFilePath;
      public FailedToImportDataEventArgs(string path) {
         DataFilePath = path; 
        
        }
    }
}
