/*
 * Holds an invite's default message and link, plus per-network overrides that GetData applies.
 */
using UnityEngine;
using System.Collections.Generic;

public class InviteData
{
    public string _defaultMessage;
    public string _defaultLink;

    public Dictionary<SocialNetworkType, string> LinkSet;
    public Dictionary<SocialNetworkType, string> MessageSet;

    public string[] UserIds;

    public InviteData(string message, string link)
    {
        _defaultMessage = message;
        _defaultLink = link;

        LinkSet = new Dictionary<SocialNetworkType, string>();
        MessageSet = new Dictionary<SocialNetworkType, string>();
    }

    /// <summary>
    /// Starts from the defaults and replaces each value only when its map has an entry for type, so
    /// a message override alone keeps the default link.
    /// </summary>
    public void GetData(SocialNetworkType type, out string message, out string link)
    {
        message = _defaultMessage;
        link = _defaultLink;
        if (MessageSet.ContainsKey(type))
        {
            message = MessageSet[type];
        }
        if (LinkSet.ContainsKey(type))
        {
            link = LinkSet[type];
        }
    }
}
