/*
 * Sends JSON requests to a game server through a ServerConnector and turns the raw reply strings
 * into parsed response objects that it hands to callbacks. Authorization stores a session number
 * in _session, and each later message carries it; zero means no session. Sync, PostMessage and
 * AcceptPost first authorize when no session exists, then send. Their replies go through the same
 * chain: CheckResponse screens out failure markers, CheckResponseSession classifies the body, and
 * a session error leads to re-authorization and one resend where the reconnect flag allows it.
 * GetBestFriends skips authorization and the session check, and WriteLog records every request and
 * reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ServerDataModel;
using JsonObject;

public class ServerWorker : MonoBehaviour {

    /// <summary>
    /// Error id that CheckResponseSession maps to Reconnect; any other error id in a failed reply
    /// maps to Exit.
    /// </summary>
    private const int SESSION_ERROR_CODE = 2;

    [SerializeField]
    private ServerConnector _connector;

    /// <summary>
    /// Session number from the last authorization; 0 makes IsAuthorized false, so Sync, PostMessage
    /// and AcceptPost go through TryReconnect before sending.
    /// </summary>
    private long _session;
    private Action<AuthResponse> _authCallback;

    /// <summary>
    /// When true, WriteLog prints each outgoing message and incoming reply to the Unity console.
    /// </summary>
    public bool DebugMode;

    public bool IsAuthorized() {
        return !(_session == 0);
    }

    /// <summary>
    /// Returns false when the reply equals one of four fixed failure markers, so callers pass null
    /// on without parsing; any other string is treated as a JSON body.
    /// </summary>
    private bool CheckResponse(string response) {
        if(response == "server-error" || response == "no-connection" || response == "timeout" || response == "unknown-error") {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Copies the request's Id into the message's ppid; every request builder here calls this
    /// first.
    /// </summary>
    private void PrepareBaseMessage(BaseServerMessage serverMessage, BaseRequestData requestData) {
        serverMessage.ppid = requestData.Id;
    }

    private bool CheckServerResponse(BaseServerResponse response) {
        return response.success;
    }

    /// <summary>
    /// Builds the authentication message from the request's names, id, friends and sex and sends
    /// it; the reply reaches callback as an unparsed string, so TryReconnect does all checking.
    /// </summary>
    private void AuthorizeImpl(AuthRequestData data, Action<string> callback) {
        AuthenticationMessage message = new AuthenticationMessage();
        PrepareBaseMessage(message, data);

        message.@params.first_name = data.FirstName;
        message.@params.last_name = data.LastName;
        message.@params.ppid = data.Id;
        message.@params.friends = data.Friends;
        message.@params.sex = data.sex;
        // Maps the social network to its short code; any other type, such as None, leaves
        // params.type unassigned here.
        switch(data.type) {
            case SocialNetworkType.Facebook:
                message.@params.type = "fb";
                break;
            case SocialNetworkType.OK:
                message.@params.type = "ok";
                break;
            case SocialNetworkType.VK:
                message.@params.type = "vk";
                break;
        }

        var jsonString = message.ToJsonString();
        WriteLog("auth_message", jsonString);
        _connector.Send(message.ToJsonString(), callback);
    }

    /// <summary>
    /// Simple means parse the reply as the expected type, Reconnect means re-authorize and resend,
    /// Exit means report failure with null.
    /// </summary>
    public enum SessionCheckResult {
        Simple,
        Reconnect,
        Exit
    }

    /// <summary>
    /// Starts from Exit and parses the reply first as a generic response to read its success flag.
    /// On success it also reads an AuthResponse, and a positive session number in it replaces
    /// _session. On failure it returns Reconnect only when the error is present and its id equals
    /// SESSION_ERROR_CODE; every other failure keeps Exit.
    /// </summary>
    private SessionCheckResult CheckResponseSession(string response) {
        SessionCheckResult result = SessionCheckResult.Exit;
        var json = new JsonObject.JSON(response);
        var commonResponse = new BaseServerResponse();
        commonResponse.ReadFromJson(json);
        if(commonResponse.success) {
            AuthResponse responseSimple = new AuthResponse();
            responseSimple.ReadFromJson(json);
            // A zero or negative session in a successful reply leaves the current session
            // untouched.
            if(responseSimple.data.player.session > 0) {
                _session = responseSimple.data.player.session;
            }
            result = SessionCheckResult.Simple;
        } else {
            ErrorResponse responseSession = new ErrorResponse();
            responseSession.ReadFromJson(json);
            Debug.Log(json.serialized);
            Debug.Log(responseSession.error.id);
            if(!responseSession.error.IsEmpty() && responseSession.error.id == SESSION_ERROR_CODE) {
                // Если это ошибка сессии, то нужно переавторизоваться и попробовать еще раз
                result = SessionCheckResult.Reconnect;
            }
        }
        return result;
    }

    /// <summary>
    /// Re-authorizes with the same request data. It reports true only when the reply passes
    /// CheckResponse and its success flag is set; the session from that reply is then stored as
    /// returned, without the positive check used in CheckResponseSession.
    /// </summary>
    private void TryReconnect(AuthRequestData data, Action<bool> callback) {
        AuthorizeImpl(data, response => {
            WriteLog("auth_response", response);
            if(CheckResponse(response)) {
                var json = new JsonObject.JSON(response);
                var common = new BaseServerResponse();
                common.ReadFromJson(json);
                if(common.success) {
                    var authResponse = new AuthResponse();
                    authResponse.ReadFromJson(json);
                    _session = authResponse.data.player.session;
                    callback(true);
                } else {
                    callback(false);
                }
            } else {
                callback(false);
            }
        });
    }

    /// <summary>
    /// If authorization fails, the callback gets null. SyncImpl keeps reconnect at true even right
    /// after a fresh login, so a session error in the reply can still cause one more login and
    /// resend.
    /// </summary>
    public void Sync(AuthRequestData data, Action<SyncResponse> callback) {
        if(!IsAuthorized()) {
            // Если нету авторизации то переподключаемся
            TryReconnect(data, success => {
                if(success) {
                    SyncImpl(data, callback);
                } else {
                    callback(null);
                }
            });
        } else {
            SyncImpl(data, callback);
        }
    }

    /// <summary>
    /// Sends the local user data that UserDataHolder.PrepareMessage fills in, together with the
    /// current session. The reconnect flag caps retries at one. Example: a reply with error id 2
    /// and reconnect true leads to a login and a call with false; if that reply again has id 2, the
    /// callback gets null rather than looping.
    /// </summary>
    private void SyncImpl(AuthRequestData data, Action<SyncResponse> callback, bool reconnect = true) {
        SyncMessage message = new SyncMessage();
        PrepareBaseMessage(message, data);
        // Read when the message is built, so a resend after TryReconnect carries the new session.
        message.session = _session;
        UserDataHolder.PrepareMessage(message.@params);

        var jsonString = message.ToJsonString();
        WriteLog("sync_message", jsonString);
        _connector.Send(jsonString, response => {
            WriteLog("sync_response", response);
            if(!CheckResponse(response)) {
                // НЕ нужно проверять сессию
                callback(null);
            } else {
                // Нужно проверить сессию
                SessionCheckResult result = CheckResponseSession(response);
                switch(result) {
                    case SessionCheckResult.Simple:
                        SyncResponse parsedResponse = new SyncResponse();
                        // The reply text is parsed again here as the full SyncResponse; the parse
                        // inside CheckResponseSession is not reused.
                        parsedResponse.ReadFromJson(new JsonObject.JSON(response));
                        callback(parsedResponse);
                        break;
                    case SessionCheckResult.Reconnect:
                        if(reconnect) {
                            TryReconnect(data, success => {
                                if(success) {
                                    SyncImpl(data, callback, false);
                                } else {
                                    callback(null);
                                }

                            });
                        } else {
                            callback(null);
                        }
                        break;
                    case SessionCheckResult.Exit:
                        callback(null);
                        break;
                }
            }
        });
    }

    /// <summary>
    /// Same flow as Sync: authorize if needed, then PostMessageImpl with one retry allowed.
    /// </summary>
    public void PostMessage(PostRequestData data, Action<BaseServerResponse> callback) {
        if(!IsAuthorized()) {
            // Если нету авторизации то переподключаемся
            TryReconnect(data, success => {
                if(success) {
                    PostMessageImpl(data, callback);
                } else {
                    callback(null);
                }
            });
        } else {
            PostMessageImpl(data, callback);
        }
    }

    /// <summary>
    /// Request-specific fields come from data.PrepareMessage. params.ppid and session are assigned
    /// after it, so these values replace anything PrepareMessage wrote there. Reply handling
    /// matches SyncImpl but parses only a BaseServerResponse.
    /// </summary>
    private void PostMessageImpl(PostRequestData data, Action<BaseServerResponse> callback, bool reconnect = true) {
        PostServerMessage message = new PostServerMessage();
        PrepareBaseMessage(message, data);
        data.PrepareMessage(message);
        message.@params.ppid = data.Id;
        message.session = _session;

        var jsonString = message.ToJsonString();
        WriteLog("post_message", jsonString);
        _connector.Send(jsonString, response => {
            Debug.Log(response);
            WriteLog("post_responce", response);

            if(!CheckResponse(response)) {
                // НЕ нужно проверять сессию
                callback(null);
            } else {
                // Нужно проверить сессию
                SessionCheckResult result = CheckResponseSession(response);
                switch(result) {
                    case SessionCheckResult.Simple:
                        BaseServerResponse parsedResponse = new BaseServerResponse();
                        parsedResponse.ReadFromJson(new JsonObject.JSON(response));
                        callback(parsedResponse);
                        break;
                    case SessionCheckResult.Reconnect:
                        if(reconnect) {
                            TryReconnect(data, success => {
                                if(success) {
                                    PostMessageImpl(data, callback, false);
                                } else {
                                    callback(null);
                                }
                            });
                        } else {
                            callback(null);
                        }
                        break;
                    case SessionCheckResult.Exit:
                        callback(null);
                        break;
                }
            }
        });
    }

    /// <summary>
    /// Unlike the other public calls, this one never authorizes; without a session the callback
    /// gets null at once.
    /// </summary>
    public void GetBestFriends(BestScoreRequestData data, Action<BestScoreResponse> callback) {
        if(IsAuthorized()) {
            GetBestFriendsImpl(data, callback);
        } else {
            callback(null);
        }
    }

    private void GetBestFriendsImpl(BestScoreRequestData data, Action<BestScoreResponse> callback) {
        BestScoreMessage message = new BestScoreMessage();
        PrepareBaseMessage(message, data);
        message.session = _session;
        data.PrepareMessage(message);

        var jsonString = message.ToJsonString();
        WriteLog("bestfriends_message", jsonString);
        _connector.Send(jsonString, response => OnBestFreindsFinished(response, callback));
    }

    /// <summary>
    /// Only failure markers are screened: the reply is parsed as a BestScoreResponse even when its
    /// success flag is false, and there is no session check or retry.
    /// </summary>
    private void OnBestFreindsFinished(string response, Action<BestScoreResponse> callback) {
        WriteLog("bestfriends_response", response);
        if(CheckResponse(response)) {
            BestScoreResponse parsedResponse = new BestScoreResponse();
            parsedResponse.ReadFromJson(new JsonObject.JSON(response));
            callback(parsedResponse);
        } else {
            callback(null);
        }
    }
    /// <summary>
    /// Authorizes if needed, then sends with reconnect false, so a session error in the reply ends
    /// in null without another login.
    /// </summary>
    public void AcceptPost(AcceptRequestData data, Action<BaseServerResponse> callback) {
        if(!IsAuthorized()) {
            // Если нету авторизации то переподключаемся
            TryReconnect(data, success => {
                if(success) {
                    AcceptPostImpl(data, callback, false);
                } else {
                    callback(null);
                }
            });
        } else {
            AcceptPostImpl(data, callback, false);
        }
    }

    /// <summary>
    /// The default and both calls in AcceptPost pass reconnect false, so the Reconnect branch
    /// retries only when a caller passes true.
    /// </summary>
    public void AcceptPostImpl(AcceptRequestData data, Action<BaseServerResponse> callback, bool reconnect = false) {
        AcceptServerMessage message;
        message = new AcceptServerMessage();
        PrepareBaseMessage(message, data);
        message.session = _session;
        data.PrepareMessage(message);
        var jsonString = message.ToJsonString();
        WriteLog("accept_request_message", jsonString);
        _connector.Send(jsonString, response => {
            WriteLog("accept_request_response", response);

            if(!CheckResponse(response)) {
                // НЕ нужно проверять сессию
                callback(null);
            } else {
                // Нужно проверить сессию
                SessionCheckResult result = CheckResponseSession(response);
                switch(result) {
                    case SessionCheckResult.Simple:
                        BaseServerResponse parsedResponse = new BaseServerResponse();
                        parsedResponse.ReadFromJson(new JsonObject.JSON(response));
                        callback(parsedResponse);
                        break;
                    case SessionCheckResult.Reconnect:
                        if(reconnect) {
                            TryReconnect(data, success => {
                                if(success) {
                                    AcceptPostImpl(data, callback, false);
                                } else {
                                    callback(null);
                                }
                            });
                        } else {
                            callback(null);
                        }
                        break;
                    case SessionCheckResult.Exit:
                        callback(null);
                        break;
                }
            }
        });
    }

    /// <summary>
    /// Does nothing unless DebugMode is set. Otherwise it prints name:data in pieces of 500
    /// characters between log-start and log-end markers, so a long payload shows up as consecutive
    /// console entries.
    /// </summary>
    private void WriteLog(string name, string data) {
        if(DebugMode) {
            string dataString = string.Format("{0}:{1}", name, data);
            List<string> chunks = SplitIntoChunks(dataString, 500);
            Debug.Log("log-start");
            foreach(var chunk in chunks) {
                Debug.Log(chunk);
            }
            Debug.Log("log-end");
        }
    }

    /// <summary>
    /// Cuts str into consecutive pieces of chunkSize characters, the last one shorter; for example,
    /// 1203 characters with size 500 give pieces of 500, 500 and 203. An empty string gives an
    /// empty list, and chunkSize must be positive or i never advances.
    /// </summary>
    private List<string> SplitIntoChunks(string str, int chunkSize) {
        List<string> result = new List<string>();
        for(int i = 0; i < str.Length; i += chunkSize) {
            string subStr = str.Substring(i, str.Length - i > chunkSize ? chunkSize : str.Length - i);
            result.Add(subStr);
        }
        return result;
    }
}
