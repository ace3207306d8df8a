/*
 * Parses the JSON reply of a request dialog, reading its request string and the 'to' array.
 */
using UnityEngine;
using JsonObject;

public class FacebookRequestResponse
{
    public string request;
    public string[] to;


    public void ReadFromJson(string json)
    {
        JSON j = new JSON(json);
        request = j.ToString("request");
        to = j.ToArray<string>("to");
    }
}
