/*
 * Serializable leaderboard row holding the stt value, the user's ID, name and avatar, and their
 * games played and won.
 */
using UnityEngine;
using UnityEngine.UI;
using Casino;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using System;

[System.Serializable]
public class LeaderboardGameItem
{

    public int stt;
    public int userId;
    public string userName;
    public string userAvatar;
    public int totalGame;
    public int winGame;
}
