/*
 * Parses the authentication reply. The base response fields are read first, then the data object
 * goes into an AuthResponseData created in the constructor, so data is never null.
 */
namespace ServerDataModel
{
    public class AuthResponse : BaseServerResponse
    {
        private const string DATA_KEY = "data";

        public AuthResponseData data;

        public AuthResponse()
        {
            data = new AuthResponseData();
        }

        public override void ReadFromJson(JsonObject.JSON jsonObject)
        {
            base.ReadFromJson(jsonObject);

            data.ReadFromJson(jsonObject.ToJSON(DATA_KEY));
        }

    }
}
