namespace Oblalin.Server
{
    /// <summary>
    /// A seat of the local game: a human (id > 0) or a robot (id < 0, with its level 0-2).
    /// </summary>
    public class ServerPlayer
    {
        public int id;
        public string nickname;
        public string colorID;
        public int level;
        public Extras extras = new Extras();
        public PlrData data = new PlrData();

        public ServerPlayer() { }

        public ServerPlayer(int id, string nickname, string colorID, int level, int money)
        {
            this.id = id;
            this.nickname = nickname;
            this.colorID = colorID;
            this.level = level;
            data.money = money;
        }
    }
}
