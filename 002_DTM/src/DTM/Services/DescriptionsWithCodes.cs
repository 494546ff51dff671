/*
 * Holds descriptions keyed by point code, one per code. A description added as text is tied to the
 * point with that code in the points repository. Items and Descriptions return fresh lists of the
 * stored values.
 */
using DTM.Model;
using System.Collections.Generic;
using System.Linq;

namespace DTM.Services {
    public class DescriptionsWithCodes : IDescriptionsProvider, IDTM_ItemsProvider
    {
        IPointsRepo points;
        public  string Name;
		Dictionary<string, IDescription> _descriptions { get; }

		public void Add(string key, IDescription contents) {
            // Dictionary.Add throws ArgumentException if the code is already present.
            _descriptions.Add(key, contents);
        }
   
        public void Add(string key,string contents)
        {
			// The point must exist in the repository, since Value on a missing point throws
			// InvalidOperationException.
			_descriptions.Add(key, new Description(contents,points.Get(key).Value));
        }
   
        public DescriptionsWithCodes(string name, IPointsRepo points)
		{
			Name = name;
            this.points = points;
			_descriptions = new Dictionary<string, IDescription>();
		}
		
        public DescriptionsWithCodes(IPointsRepo points):this("",points)
        {}



		public List<IDTM_Item> Items
		{
			get
			{
                return _descriptions.Values.Cast<IDTM_Item>().ToList();
			}
		}

		public List<IDescription> Descriptions => Items.Cast<IDescription>().ToList();
		/// <summary>
		/// Każdy punkt  pomiarowy ma powiązany z nim opis
		/// </summary>
		public IDescription this[string key]
		{
			get
			{
				if (_descriptions.ContainsKey(key) == false) {
					throw new System.Collections.Generic.KeyNotFoundException("Brak opisu o kodzie: " + key);
				}

				return _descriptions[key];

			}
		}

	}
}
