/*
 * Declares StringNaturalSorter, an internal class with no members or behavior.
 */
namespace DTM.Services
{
    class StringNaturalSorter
    {
        
    }
}
