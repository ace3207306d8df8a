/*
 * Holds a result's text and status code: 10 success, 0 unknown, -11 HTTP error, -12 timeout.
 */
using UnityEngine;

public class BaseResponse
{
    public const int UNKNOWN_ERROR = 0;
    public const int CODE_SUCCESS = 10;
    public const int CODE_TIMEOUT = -12;
    public const int CODE_HTTP_ERROR = -11;

    public string Text;
    public int Code;
    
}
