/*
 * Parses a best-score reply: the success flag through the base class, then each object in the data
 * array into a BestScoreResponseItem.
 */
using System.Collections.Generic;
using JsonObject;

namespace ServerDataModel
{
    public class BestScoreResponse : BaseServerResponse
    {
        public List<BestScoreResponseItem> data;

        public const string DATA_KEY = "data";

        public BestScoreResponse() : base()
        {
            data = new List<BestScoreResponseItem>();
        }

        public override void ReadFromJson(JSON jsonObject)
        {
            base.ReadFromJson(jsonObject);

            // Items are appended to the list created in the constructor, which is not cleared, so
            // reading twice into one instance keeps the earlier items.
            JSON[] dataObjects = jsonObject.ToArray<JSON>(DATA_KEY);
            foreach (JSON jsonItem in dataObjects)
            {
                BestScoreResponseItem item = new BestScoreResponseItem();
                item.ReadFromJson(jsonItem);
                data.Add(item);
            }
        }
    }
}
