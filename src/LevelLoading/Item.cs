/*
 * Holds one board cell as read from a level's JSON object: each key constant names the field of
 * the same name, and ReadFromJson fills all nine fields from it in one pass.
 */
namespace LevelLoading
{
    /// <summary>
    /// One board cell of a level. Absent keys read as empty or 0, so an empty object is a random
    /// tile with nothing on it.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// These strings must match the level file's spelling exactly, since ReadFromJson looks up
        /// these keys and nothing else.
        /// </summary>
        private const string TILE_KEY = "tile";
        private const string SUPERTILE_KEY = "supertile";
        private const string WREATH_KEY = "wreath";
        private const string BOX_KEY = "box";
        private const string TAPE_KEY = "tape";
        private const string ICE_KEY = "ice";
        private const string BLANK_KEY = "blank";
        private const string YETI_KEY = "yeti";
        private const string LAIR_KEY = "lair";

        public string tile;
        public string supertile;
        public bool wreath;
        public int box;
        public int tape;
        public int ice;
        public bool blank;
        public int yeti;
        public bool lair;

        /// <summary>
        /// Every field is assigned on each call, so an Item read a second time keeps nothing from
        /// the first read.
        /// </summary>
        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            tile = jsonObject.ToString(TILE_KEY);
            supertile = jsonObject.ToString(SUPERTILE_KEY);
            wreath = jsonObject.ToBoolean(WREATH_KEY);
            box = jsonObject.ToInt(BOX_KEY);
            tape = jsonObject.ToInt(TAPE_KEY);
            ice = jsonObject.ToInt(ICE_KEY);
            blank = jsonObject.ToBoolean(BLANK_KEY);
            yeti = jsonObject.ToInt(YETI_KEY);
            lair = jsonObject.ToBoolean(LAIR_KEY);
        }
    }
}
