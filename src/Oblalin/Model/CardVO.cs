/*
 * Base record for ownable board cards. CompanyVO, LandVO and StationVO each fix the type string
 * and override clone to return their own subclass.
 */
namespace Oblalin.Model
{
    public class CardVO
    {
        public string id;
        public string name;
        public int mortage;
        public string type;
        public bool isMortaged;
        public int ownerID;
        public bool tradeSelected;

        public CardVO(string id, string name, int mortage, bool isMortaged , string type)
        {
            this.id = id;
            this.name = name;
            this.mortage = mortage;
            this.isMortaged = isMortaged;
            this.type = type;
        }

        /// <summary>
        /// Parses everything after the first four characters, so id "card07" gives 7. An id shorter
        /// than four characters makes Substring throw, and an empty or non-numeric tail makes
        /// int.Parse throw.
        /// </summary>
        public int getLandID()
        {
            return int.Parse(id.Substring(4));
        }

        /// <summary>
        /// ownerID and tradeSelected are not constructor arguments, so they are copied by hand.
        /// </summary>
        public virtual CardVO clone()
        {
            CardVO result = new CardVO(this.id, name, mortage, this.isMortaged, this.type);
            result.tradeSelected = tradeSelected;
            result.ownerID = ownerID;
            return result;
        }
    }
}
