/*
 * Turns a level's targets JSON into counts. Each target is an object holding a count, and a
 * missing target counts as 0. Per-color counts and per-color bird counts are looked up by the
 * names in Constants.COLOR_NAMES; the other targets each have a fixed key.
 */
using UnityEngine;

namespace LevelLoading {
    public class Targets {
        private const string COUNT_KEY = "count";
        private const string YETI_1_KEY = "yeti_1";
        private const string YETI_2_KEY = "yeti_2";
        private const string YETI_KEY = "yeti";
        private const string BIRD_KEY = "bird";
        private const string ELF_KEY = "elf";
        private const string WREATH_KEY = "wreath";
        private const string DIAMOND_KEY = "diamond";
        private const string ICE_KEY = "ice";
        private const string BAG_KEY = "bag";

        public int[] colors;
        public int yeti_1;
        public int yeti_2;
        public int yeti;
        public int bird;
        public int[] bird_color;
        public int elf;
        public int wreath;
        public int diamond;
        public int ice;
        public int bag;

        public Targets()
        {
            // Both arrays are sized by COLORS_COUNT, and the loops run to Length, so COLOR_NAMES
            // must have at least that many entries.
            colors = new int[Constants.COLORS_COUNT];
            bird_color = new int[Constants.COLORS_COUNT];
        }

        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                string colorName = Constants.COLOR_NAMES[i];
                colors[i] = ReadTask(jsonObject, colorName);
            }

            yeti_1 = ReadTask(jsonObject, YETI_1_KEY);
            yeti_2 = ReadTask(jsonObject, YETI_2_KEY);
            yeti = ReadTask(jsonObject, YETI_KEY);

            bird = ReadTask(jsonObject, BIRD_KEY);
            for (int i = 0; i < bird_color.Length; i++)
            {
                // The key joins "bird", an underscore and the color name; a color named X is read
                // from "bird_X".
                string taskName = string.Format("{0}_{1}", BIRD_KEY, Constants.COLOR_NAMES[i]);
                bird_color[i] = ReadTask(jsonObject, taskName);
            }

            elf = ReadTask(jsonObject, ELF_KEY);
            wreath = ReadTask(jsonObject, WREATH_KEY);
            diamond = ReadTask(jsonObject, DIAMOND_KEY);
            ice = ReadTask(jsonObject, ICE_KEY);
            bag = ReadTask(jsonObject, BAG_KEY);
        }

        /// <summary>
        /// For {"elf":{"count":5}} with name "elf" this returns 5; if "elf" is absent, ToJSON
        /// yields null and the result is 0.
        /// </summary>
        private int ReadTask(JsonObject.JSON taskRoot, string name)
        {
            JsonObject.JSON task = taskRoot.ToJSON(name);
            if (task != null)
            {
                return task.ToInt(COUNT_KEY);
            }
            else
            {
                return 0;
            }
        }
    }
}
