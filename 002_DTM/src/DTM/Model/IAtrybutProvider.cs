/*
 * Declares a settable list of Atrybut values for types that carry attributes.
 */
using DTM.Model;
using System.Collections.Generic;

namespace DTM.Model
{
    public interface IAtrybutProvider
    {
        List<Atrybut> Atrybuts
        {
            get;set;
        }
    }
}
