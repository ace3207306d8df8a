/*
 * Error details from the server: a message and a numeric id read from the keys message and
 * error_id.
 */
using JsonObject;

namespace ServerDataModel
{
    public class ErrorData
    {
        public string message;
        public int id;

        private const string MESSAGE_KEY = "message";
        private const string ID_KEY = "error_id";

        public ErrorData()
        {
        }

        public void ReadFromJson(JSON jsonObject)
        {
            message = jsonObject.ToString(MESSAGE_KEY);
            id = jsonObject.ToInt(ID_KEY);
        }

        /// <summary>
        /// Counts as empty only when the message is null or empty and the id is zero.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(message) && id == 0;
        }
    }
}
