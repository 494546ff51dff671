/*
 * Selects descriptions whose content starts with P followed by digits, such as "P12 edge".
 */
using DTM.Model;

namespace DTM.Services {
    public class ProfileDescriptions:DescriptionsLike
    {
        // all descriptions as param
        public ProfileDescriptions(IDescriptionsProvider descriptions):base(descriptions, @"^P\d+")
        {
         
        }
    }
}
