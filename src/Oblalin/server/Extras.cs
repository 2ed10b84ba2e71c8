namespace Oblalin.Server
{
    /// <summary>
    /// A player's chosen pawn and dice, sent with "ready" and received in players_info.
    /// </summary>
    public class Extras
    {
        public string pawn;
        public string dice;
    }
}
