/*
 * Wraps the drops section of level JSON. The bag sub-object is read into a BagDrop created in the
 * constructor, so bag is never null.
 */
using UnityEngine;

namespace LevelLoading {
    public class Drops
    {
        private const string BAG_KEY = "bag";

        public BagDrop bag;

        public Drops()
        {
            bag = new BagDrop();
        }

        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            bag.ReadFromJson(jsonObject.ToJSON(BAG_KEY));
        }
    }
}
