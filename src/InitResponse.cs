/*
 * Extends BaseResponse with three more status codes: 77, -15 and -88.
 */
using UnityEngine;

public class InitResponse : BaseResponse
{
    public const int CODE_LOGIN = 77;
    public const int CODE_WRONG_TOKEN = -15;
    public const int CODE_NOT_LOGINED_BEFORE = -88;
}
