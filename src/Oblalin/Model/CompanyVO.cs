/*
 * A card of type "company" with an isLamp flag. clone rebuilds it through the constructor, then
 * copies ownerID and tradeSelected so the copy keeps its owner and trade selection.
 */
namespace Oblalin.Model
{
    public class CompanyVO : CardVO
    {
        public bool isLamp;

        public CompanyVO(string id, string name, int mortage , bool isLamp , bool isMortaged = false) : base(id, name, mortage, isMortaged, "company")
        {
            this.isLamp = isLamp;
        }

        public override CardVO clone()
        {
            CompanyVO result = new CompanyVO(this.id, name, mortage, isLamp, this.isMortaged);
            result.ownerID = this.ownerID;
            result.tradeSelected = this.tradeSelected;
            return result;
        }
    }
}
