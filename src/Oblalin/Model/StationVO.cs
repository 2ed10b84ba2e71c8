/*
 * A card of type "station" with no fields of its own. clone rebuilds it from id, name, mortage and
 * isMortaged, then copies ownerID and tradeSelected.
 */
namespace Oblalin.Model
{
    public class StationVO : CardVO
    {
        public StationVO(string id, string name, int mortage, bool isMortaged = false) : base(id, name, mortage, isMortaged, "station")
        {
        }

        public override CardVO clone()
        {
            StationVO result = new StationVO(this.id, name, mortage, this.isMortaged);
            result.ownerID = this.ownerID;
            result.tradeSelected = this.tradeSelected;
            return result;
        }
    }
}
