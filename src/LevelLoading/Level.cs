/*
 * Reads one level from an already parsed JSON object into public fields that the rest of the game
 * reads directly. The constructor gives every reference field an empty value, so a level whose
 * JSON omits an optional key keeps that empty value. ReadFromJson reads the integers first, then
 * hands factor, targets, drops, tutorial steps and each generator kind to their own readers. It
 * builds the grid through ReadItems, which sizes it from rows and cols, so those two must already
 * be read. ReadList turns an absent array into an empty one, so each list loop simply runs zero
 * times. Calling ReadFromJson again on the same instance appends to the lists instead of replacing
 * them.
 */
using System.Collections;
using System.Collections.Generic;

namespace LevelLoading
{
    /// <summary>
    /// One level of the level set, read from its JSON object. items is indexed [row, column] and a
    /// null cell is a hole; the parts are read by their own classes.
    /// </summary>
    public class Level
    {
        private const string COLS_KEY = "cols";
        private const string ROWS_KEY = "rows";
        private const string FACTOR_KEY = "factor";
        private const string MOVES_KEY = "moves";
        private const string BRONZE_KEY = "bronze";
        private const string SILVER_KEY = "silver";
        private const string GOLD_KEY = "gold";
        private const string ITEMS_KEY = "items";
        private const string TARGET_OUTPUTS_KEY = "targetOutputs";
        private const string TARGETS_KEY = "targets";
        private const string DROPS_KEY = "drops";
        private const string TUTORIAL_KEY = "tutorial";
        private const string BIRD_GENERATORS_KEY = "BirdToyGenerators";
        private const string ELF_GENERATORS_KEY = "ElfGenerators";
        private const string YETI_GENERATORS_KEY = "YetiGenerators";

        public int cols;
        public int rows;
        public Factor factor;
        public int moves;
        public int bronze;
        public int silver;
        public int gold;
        public Item[,] items;
        public bool[] targetOutputs;
        public Targets targets;
        public Drops drops;
        public List<Tutorial> tutorial;
        public List<BirdToyGenerator> BirdToyGenerators;
        public List<ElfGenerator> ElfGenerators;
        public List<YetiGenerator> YetiGenerators;

        public Level()
        {
            factor = new Factor();
            // Until ReadFromJson runs, the grid is 0 by 0, so any [row, column] access on a fresh
            // Level is out of range.
            items = new Item[0, 0];
            targetOutputs = new bool[0];
            targets = new Targets();
            drops = new Drops();
            tutorial = new List<Tutorial>();
            BirdToyGenerators = new List<BirdToyGenerator>();
            ElfGenerators = new List<ElfGenerator>();
            YetiGenerators = new List<YetiGenerator>();
        }

        /// <summary>
        /// cols, rows, factor, items and targets are required. Bags, drops, tutorial steps and
        /// generators are optional and keep their empty defaults when absent.
        /// </summary>
        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            cols = jsonObject.ToInt(COLS_KEY);
            rows = jsonObject.ToInt(ROWS_KEY);
            moves = jsonObject.ToInt(MOVES_KEY);
            bronze = jsonObject.ToInt(BRONZE_KEY);
            silver = jsonObject.ToInt(SILVER_KEY);
            gold = jsonObject.ToInt(GOLD_KEY);
            factor.ReadFromJson(jsonObject.ToJSON(FACTOR_KEY));
            targets.ReadFromJson(jsonObject.ToJSON(TARGETS_KEY));
            // ReadItems sizes the grid from rows and cols, so this call must stay after both are
            // read. The direct cast to IList means a value under "items" that is not a list throws
            // rather than being skipped.
            ReadItems((IList)jsonObject.fields[ITEMS_KEY]);

            // A null result leaves the empty array from the constructor in place, so targetOutputs
            // is never null after reading.
            bool[] outputs = jsonObject.ToArray<bool>(TARGET_OUTPUTS_KEY);
            if (outputs != null)
            {
                targetOutputs = outputs;
            }

            // A null result keeps the empty Drops made in the constructor instead of passing null
            // to Drops.ReadFromJson.
            JsonObject.JSON dropsJson = jsonObject.ToJSON(DROPS_KEY);
            if (dropsJson != null)
            {
                drops.ReadFromJson(dropsJson);
            }

            // Each entry becomes a new Tutorial that reads itself and is appended in JSON order.
            // The generators below are built the same way, but through constructors that take the
            // JSON directly.
            foreach (JsonObject.JSON json in ReadList(jsonObject, TUTORIAL_KEY))
            {
                Tutorial step = new Tutorial();
                step.ReadFromJson(json);
                tutorial.Add(step);
            }
            foreach (JsonObject.JSON json in ReadList(jsonObject, BIRD_GENERATORS_KEY))
            {
                BirdToyGenerators.Add(new BirdToyGenerator(json));
            }
            foreach (JsonObject.JSON json in ReadList(jsonObject, ELF_GENERATORS_KEY))
            {
                ElfGenerators.Add(new ElfGenerator(json));
            }
            foreach (JsonObject.JSON json in ReadList(jsonObject, YETI_GENERATORS_KEY))
            {
                YetiGenerators.Add(new YetiGenerator(json));
            }
        }

        /// <summary>
        /// The JSON holds one array per row, each with one entry per column: an object for a cell,
        /// null for a hole.
        /// </summary>
        private void ReadItems(IList rowList)
        {
            // The loops below follow the JSON's own counts, not rows and cols. A row list longer
            // than rows, or a row longer than cols, throws IndexOutOfRangeException. Shorter lists
            // leave the remaining cells null, which means holes. For example, rows 2 and cols 3
            // with one JSON row [obj, null, obj] gives two items in row 0 and an all-hole row 1.
            items = new Item[rows, cols];
            for (int i = 0; i < rowList.Count; i++)
            {
                IList cellList = (IList)rowList[i];
                for (int j = 0; j < cellList.Count; j++)
                {
                    // Because of "as", any entry that is not an object (null, a number, a string)
                    // becomes a hole instead of throwing.
                    JsonObject.JSON cell = cellList[j] as JsonObject.JSON;
                    if (cell != null)
                    {
                        items[i, j] = new Item();
                        items[i, j].ReadFromJson(cell);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the array under key, or an empty array when ToArray gives null, so callers can
        /// loop over it without a null check.
        /// </summary>
        private JsonObject.JSON[] ReadList(JsonObject.JSON jsonObject, string key)
        {
            JsonObject.JSON[] list = jsonObject.ToArray<JsonObject.JSON>(key);
            if (list == null)
            {
                list = new JsonObject.JSON[0];
            }
            return list;
        }
    }
}
