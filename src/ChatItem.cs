/*
 * Serializable record of one chat line: the sender's ID and name, the text, and an avatar given as
 * a URL or a numeric id.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using System;
using UnityEngine.UI;

[System.Serializable]
public class ChatItem
{
    public string userID;
    public string userName;
    public string userChatText;
    public string urlAvata;
    public int avataID;
}
