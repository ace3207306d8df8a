/*
 * Maps numeric bag keys to opened flags, stored in JSON as an object whose field names are the
 * numbers written as text.
 */
using JsonObject;
using System.Collections.Generic;
using System;

namespace ServerDataModel
{
    public class OpenedBag
    {
        public Dictionary<int, bool> bags;

        public OpenedBag()
        {
            bags = new Dictionary<int, bool>();
        }

        public void ReadFromJson(JSON jsonObject)
        {
            foreach (KeyValuePair<string, object> keyValuePair in jsonObject.fields)
            {
                int levelKey = 0;
                // Field names that do not parse as integers are skipped; names such as "1" and
                // "01" both parse to 1, and the second Add then throws.
                if (Int32.TryParse(keyValuePair.Key, out levelKey))
                {
                    bags.Add(levelKey, (bool) keyValuePair.Value);
                }
            }
        }

        public JSON ToJsonObject()
        {
            JSON jsonObject = new JSON();

            foreach (KeyValuePair<int, bool> keyValuePair in bags)
            {
                // Keys are written as decimal text, so key 7 becomes field "7" and reads back as
                // 7.
                jsonObject.fields.Add(keyValuePair.Key.ToString(), keyValuePair.Value);
            }

            return jsonObject;
        }
    }
}
