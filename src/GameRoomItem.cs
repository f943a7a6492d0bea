/*
 * Serializable entry for one game room, holding its ID, number, name, occupancy and limit, and its
 * bet as both a display string and a number. It also holds a password flag and a click event kept
 * in playGame.
 */
using UnityEngine;
using UnityEngine.UI;
using Casino;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System;
using Casino.Game;

[System.Serializable]
public class GameRoomItem
{
    public int roomID;
    public string roomNo;
    public string roomName;
    public int roomUserCount;
    public int maxUser;
    public string roomBetMoneyString;
    public double roomBetMoneyVal;
    public bool isPasswordProtected;
    public Button.ButtonClickedEvent playGame;
}
