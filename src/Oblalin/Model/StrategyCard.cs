/*
 * Describes a strategy card as held in PlayerVO.strategyCards. clone makes a new card whose
 * options array is the same instance as the original's, so editing it affects both.
 */
namespace Oblalin.Model
{
    public class StrategyCard
    {
        public string id;
        public bool canUse;
        public int[] options;
        public int selType;

        public StrategyCard(string id, bool canUse, int[] options, int selType)
        {
            this.id = id;
            this.canUse = canUse;
            this.options = options;
            this.selType = selType;
        }

        public virtual StrategyCard clone()
        {
            StrategyCard result = new StrategyCard(this.id, this.canUse, this.options, this.selType );
            return result;
        }
    }
}
