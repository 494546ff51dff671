/*
 * Constructing an instance replaces the static Scales list shared by every caller with the
 * argument reference.
 */
using System.Collections.Generic;

namespace DTM.Model
{
    public class ScalesList
    {
        public ScalesList(List<string> scales) 
        {
            Scales= scales;
        }
        public static List<string> Scales
        {
            get;
            set;
        }
    }
}
