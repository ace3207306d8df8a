/*
 * Describes a wall post: a default message, title, link and picture, with per-network override
 * maps for the message, link and picture. GetData gives the values for one network by starting
 * from the defaults and replacing each one whose map has an entry for that network. For example,
 * with a PictureSet entry for Facebook only, a Facebook call gets the override picture and the
 * default message, link and title. The title has no override map, so every network gets the
 * default title. AdditionalData and Price are not read by GetData. The constructor creates all the
 * maps empty, so callers can add entries straight away.
 */
using UnityEngine;
using System.Collections.Generic;

public class PostWallData
{
    public string DefaultPicture { get { return _defaultPicture; } }
    public string DefaultLink { get { return _defaultLink; } }
    public string DefaultMessage { get { return _defaultMessage; } }
    public string DefaultTitle { get { return _defaultTitle; } }

    private string _defaultPicture;
    private string _defaultLink;
    private string _defaultMessage;
    private string _defaultTitle;

    public Dictionary<SocialNetworkType, string> LinkSet;
    public Dictionary<SocialNetworkType, string> PictureSet;
    public Dictionary<SocialNetworkType, string> MessageSet;
    public Dictionary<AdditionalPostDataType, string> AdditionalData;
    public int Price;

    public PostWallData(string message, string title, string link, string picture)
    {
        _defaultMessage = message;
        _defaultPicture = picture;
        _defaultLink = link;
        _defaultTitle = title;

        LinkSet = new Dictionary<SocialNetworkType, string>();
        PictureSet = new Dictionary<SocialNetworkType, string>();
        MessageSet = new Dictionary<SocialNetworkType, string>();
        AdditionalData = new Dictionary<AdditionalPostDataType, string>();
    }

    /// <summary>
    /// Every out value starts as its default, so empty maps return exactly the constructor
    /// arguments.
    /// </summary>
    public void GetData(SocialNetworkType type, out string message, out string link, out string picture, out string title)
    {
        message = _defaultMessage;
        link = _defaultLink;
        picture = _defaultPicture;
        title = _defaultTitle;
        if(MessageSet.ContainsKey(type))
        {
            message = MessageSet[type];
        }
        if(PictureSet.ContainsKey(type))
        {
            picture = PictureSet[type];
        }
        if(LinkSet.ContainsKey(type))
        {
            link = LinkSet[type];
        }
    }
}
