/*
 * Picks, from the descriptions the provider holds at call time, the one whose position lies
 * nearest to the point given at construction. It measures with the point's own Distance method and
 * makes a single pass over the list.
 */
using DTM.Model;
using DTM.Services;

namespace RENMEVIO.Services
{
    class ClosestDescriptionFinder : IDescriptionFinder
    {
        IDescriptionsProvider Descriptions { get; set; }
        Point px { get; set; }
        public ClosestDescriptionFinder(IDescriptionsProvider descriptions, Point value)
        {
            Descriptions = descriptions;
            this.px = value;
        }

        public IDescription Find()
        {
            // An empty list returns null instead of reading the first element.
            if (Descriptions.Descriptions.Count==0) return null;
            var first = Descriptions.Descriptions[0];
            var distance = px.Distance(first.Position);
            foreach (var desc in Descriptions.Descriptions)
            {
                var dist = px.Distance(desc.Position);
                // The strict less-than keeps the earlier description on ties. For example, two
                // descriptions both at distance 3 leave the first one chosen.
                if (dist < distance)
                {
                    first = desc;
                    distance = dist;
                }
            }
            return first;
        }
    }
}
