/*
 * Declares a provider that exposes descriptions in addition to the general DTM item list.
 */
using DTM.Model;
using System.Collections.Generic;

namespace DTM.Services
{
    public interface IDescriptionsProvider : IDTM_ItemsProvider
    {
        List<IDescription> Descriptions
        {
            get;
        }
    }
}
