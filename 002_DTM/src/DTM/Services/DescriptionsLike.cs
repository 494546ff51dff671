/*
 * Filters another description provider by a regular expression on each description's content,
 * exposing the matches both as DTM items and as descriptions. Each read rebuilds the list from the
 * source, so later changes to the source show up.
 */
using DTM.Model;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DTM.Services
{
    public class DescriptionsLike : IDescriptionsProvider, IDTM_ItemsProvider
	{
        Regex DescRegex;
        IDescriptionsProvider AllDescriptions;

        public DescriptionsLike(IDescriptionsProvider allDescriptions, string regex) {
            AllDescriptions = allDescriptions;
            DescRegex=new Regex(regex, RegexOptions.None);
        }
        public List<IDTM_Item> Items
        {
            get {
                List<IDTM_Item> result = new List<IDTM_Item>();

                if (AllDescriptions.Descriptions.Count == 0) { return result; }

                AllDescriptions.Descriptions.ForEach(e => {
                    // IsMatch searches anywhere in the content unless the pattern is anchored, as
                    // in ProfileDescriptions.
                    if (DescRegex.IsMatch(e.Content)){
                        result.Add(e);
                    }
                });

                return result;
            }
        }

        public List<IDescription> Descriptions => Items.OfType<IDescription>().Where(d => DescRegex.IsMatch(d.Content)).ToList();
    }
}
