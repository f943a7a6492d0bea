/*
 * Serializable data holders for a Facebook friend entry and a game-list entry, each with Unity
 * click events that a UI can hook up, plus string constants for promotion codes; none of these
 * types holds any logic.
 */
using UnityEngine;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using System;
using Casino.Utility;
using Scripts.Network;
using UnityEngine.Events;

[Serializable]
public class FacebookFriendItem{
	public string id;
	public string name;
	public string url;
	public bool selected;

	public UnityEngine.UI.Button.ButtonClickedEvent inviteClick;
	public UnityEngine.UI.Button.ButtonClickedEvent onPonterClick;
}

[Serializable]
public class GameListItem{
	public string gameZone;
	public string name;
	public string serverId;
	public string host;
	public int port;

	public UnityEngine.UI.Button.ButtonClickedEvent showTableGame;
	public UnityEngine.EventSystems.PointerEventData onPonterEnter;
	public Sprite icon;
	public Sprite iconActive;
}

namespace Casino.Game {
	/// <summary>
	/// The fields are static but not readonly, so any code can reassign these keys at runtime.
	/// </summary>
	public class PromotionCode{
		public static string FB_INVITE = "CASINO-PROM-FB-INVITE";
		public static string FB_SHARE = "CASINO-PROM-FB-SHARE";
		public static string FB_LIKE = "CASINO-PROM-FB-LIKE";
		public static string RATE_APP = "CASINO-PROM-RATE-APP";
	}
}
