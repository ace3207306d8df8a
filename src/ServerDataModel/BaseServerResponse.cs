/*
 * Base for server replies that reads the shared success flag; subclasses override ReadFromJson and
 * call this first before reading their own payload.
 */
using JsonObject;

namespace ServerDataModel
{
    public class BaseServerResponse
    {
        private const string SUCCESS_KEY = "success";

        public bool success;

        public BaseServerResponse()
        {
        }

        public virtual void ReadFromJson(JSON jsonObject)
        {
            success = jsonObject.ToBoolean(SUCCESS_KEY);
        }
    }
}
