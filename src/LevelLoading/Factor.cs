namespace LevelLoading
{
    /// <summary>
    /// Colour spawn weights of one level; LevelFieldData copies them into Chances in this order.
    /// </summary>
    public class Factor
    {
        private const string BLUE_KEY = "blue";
        private const string GREEN_KEY = "green";
        private const string ORANGE_KEY = "orange";
        private const string PURPLE_KEY = "purple";
        private const string RED_KEY = "red";
        private const string YELLOW_KEY = "yellow";

        public float blue;
        public float green;
        public float orange;
        public float purple;
        public float red;
        public float yellow;

        /// <summary>
        /// A colour missing from the JSON gets weight 0 and is never spawned at random.
        /// </summary>
        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            blue = jsonObject.ToFloat(BLUE_KEY);
            green = jsonObject.ToFloat(GREEN_KEY);
            orange = jsonObject.ToFloat(ORANGE_KEY);
            purple = jsonObject.ToFloat(PURPLE_KEY);
            red = jsonObject.ToFloat(RED_KEY);
            yellow = jsonObject.ToFloat(YELLOW_KEY);
        }
    }
}
