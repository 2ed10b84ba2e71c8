namespace Oblalin.Server
{
    /// <summary>
    /// A robot that offered a trade for land landID and finishes its turn once the offer is answered.
    /// </summary>
    public class RobotFinishTurn
    {
        public int id;
        public int landID;

        public RobotFinishTurn() { }

        public RobotFinishTurn(int id, int landID)
        {
            this.id = id;
            this.landID = landID;
        }
    }
}
