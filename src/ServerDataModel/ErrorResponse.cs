/*
 * Parses an error reply by reading the base success flag and then the nested error object into the
 * ErrorData created in the constructor.
 */
using JsonObject;

namespace ServerDataModel
{
    public class ErrorResponse : BaseServerResponse
    {
        public ErrorData error;
        private const string ERROR_KEY = "error";

        public ErrorResponse() : base()
        {
            error = new ErrorData();
        }

        public override void ReadFromJson(JSON jsonObject)
        {
            base.ReadFromJson(jsonObject);
            error.ReadFromJson(jsonObject.ToJSON(ERROR_KEY));
        }
    }
}
