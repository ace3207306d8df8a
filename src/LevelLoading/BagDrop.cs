/*
 * Reads the bag-drop settings of a level from JSON. These are the ability flag, step, maxOnField
 * and max counts, a fixed set of nine target-input flags, and a name-to-float factor table. Drops
 * creates one BagDrop and calls ReadFromJson with the bag sub-object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelLoading
{
    public class BagDrop
    {
        private const string ABILITY_KEY = "ability";
        private const string TARGETINPUTS_KEY = "targetInputs";
        private const string STEP_KEY = "step";
        private const string MAXONFIELD_KEY = "maxOnField";
        private const string MAX_KEY = "max";
        private const string FACTORS_KEY = "factors";

        public bool ability;
        public bool[] targetInputs;
        public int step;
        public int maxOnField;
        public int max;

        public Dictionary<string, float> factors;


        public BagDrop()
        {
            // Fixed at nine entries; the JSON array is copied into it rather than replacing it.
            targetInputs = new bool[9];
            factors = new Dictionary<string, float>();
        }


        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            ability = jsonObject.ToBoolean(ABILITY_KEY);
            step = jsonObject.ToInt(STEP_KEY);
            maxOnField = jsonObject.ToInt(MAXONFIELD_KEY);
            max = jsonObject.ToInt(MAX_KEY);

            //read targetInputs
            bool[] inputs = jsonObject.ToArray<bool>(TARGETINPUTS_KEY);

            if (inputs != null)
            {
                // A shorter JSON array leaves the remaining flags as they were; for example, three
                // entries set only indices 0 to 2. An array longer than nine makes Array.Copy
                // throw.
                System.Array.Copy(inputs, targetInputs, inputs.Length);
            }

            //read factors
            JsonObject.JSON factorJson = jsonObject.ToJSON(FACTORS_KEY);

            foreach(KeyValuePair<string, object> pair in factorJson.fields)
            {
                float factor = 0;

                // Each value is turned into text and then parsed, so numbers and numeric strings
                // are kept and anything else is dropped. Parsing follows the current culture.
                if (float.TryParse(pair.Value.ToString(), out factor))
                {
                    // factors is not cleared first, so reading the same instance twice with a
                    // repeated key makes Dictionary.Add throw.
                    factors.Add(pair.Key, factor);
                }
            }
        }
    }
}
