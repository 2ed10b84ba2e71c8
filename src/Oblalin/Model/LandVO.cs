/*
 * A card of type "land" with a colour group, a rent table, house and hotel costs, and its building
 * state in numHouses and hasHotel.
 */
using UnityEngine;

namespace Oblalin.Model
{
    public class LandVO : CardVO
    {
        public string colorID;
        public int[] rents;
        public int houseCost;
        public int hotelCost;
        public int numHouses;
        public bool hasHotel;

        public LandVO(string id, string name, int mortage, string colorID, int[] rents , int houseCost, int hotelCost, bool isMortaged = false)
            : base(id, name, mortage, isMortaged, "land")
        {
            this.colorID = colorID;
            this.rents = rents;
            this.houseCost = houseCost;
            this.hotelCost = hotelCost;
        }

        /// <summary>
        /// The copy shares the same rents array, so changing an element through one changes both.
        /// numHouses and hasHotel are not copied, so the copy starts at 0 and false.
        /// </summary>
        public override CardVO clone()
        {
            CardVO result = new LandVO(this.id, name, mortage, this.colorID,  this.rents, this.houseCost, this.hotelCost , this.isMortaged);
            result.ownerID = this.ownerID;
            result.tradeSelected = this.tradeSelected;
            return result;
        }
    }
}
