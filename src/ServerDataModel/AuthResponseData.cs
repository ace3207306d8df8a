/*
 * Holds the player from the data section of the auth reply. ReadFromJson passes the player
 * sub-object to a Player created in the constructor.
 */
namespace ServerDataModel
{
    public class AuthResponseData
    {
        private const string PLAYER_KEY = "player";

        public Player player;
        
        public AuthResponseData()
        {
            player = new Player();
        }
        
        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            player.ReadFromJson(jsonObject.ToJSON(PLAYER_KEY));
        }
    }
}
