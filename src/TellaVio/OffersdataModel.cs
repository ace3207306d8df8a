/*
 * Holds the offer state (which offers were bought, a game counter, a purchase total and the
 * previous transaction time) and converts it to and from a JSON object. Both directions use the
 * same key constants, so JSON produced by ToJsonObject restores every field through ReadFromJson.
 */
using TellaVio;
using JsonObject;

namespace TellaVio
{
    public class OffersdataModel
    {
        private const string IS_FIRST_ACTION_PURCHASED_KEY = "first_action_purchased";
        private const string IS_SECOND_ACTION_PURCHASED_KEY = "second_action_purchased";
        private const string GAME_COUNTER_KEY = "game_counter";
        private const string TOTAL_PURCHASED = "total_purhcased";
        private const string PREV_TRANSACTION_TIME = "prev_transaction_time";

        public bool IsFirstActionPurchased;
        public bool IsSecondActionPurchased;
        public int GameCounter;
        public float TotalPurchased;
        public string PrevTransactionTime;

        public void ReadFromJson(JSON json)
        {
            IsFirstActionPurchased = json.ToBoolean(IS_FIRST_ACTION_PURCHASED_KEY);
            GameCounter = json.ToInt(GAME_COUNTER_KEY);
            TotalPurchased = json.ToFloat(TOTAL_PURCHASED);
            PrevTransactionTime = json.ToString(PREV_TRANSACTION_TIME);
            IsSecondActionPurchased = json.ToBoolean(IS_SECOND_ACTION_PURCHASED_KEY);            
        }

        public JSON ToJsonObject()
        {
            // A fresh object is filled on each call, so each key is added once per JSON, and
            // changing a key constant changes both reading and writing.
            var json = new JSON();
            json.fields.Add(IS_FIRST_ACTION_PURCHASED_KEY, IsFirstActionPurchased);
            json.fields.Add(GAME_COUNTER_KEY, GameCounter);
            json.fields.Add(TOTAL_PURCHASED, TotalPurchased);
            json.fields.Add(PREV_TRANSACTION_TIME, PrevTransactionTime);
            json.fields.Add(IS_SECOND_ACTION_PURCHASED_KEY, IsSecondActionPurchased);
            return json;
        }
    }
}
