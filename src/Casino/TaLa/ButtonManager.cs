/*
 * Handles table button clicks: each handler finds the tagged GameManager or another tagged dialog,
 * then either opens UI or sends a SmartFox extension request to the last joined room. The
 * card-play handlers first read which cards in seat 0's hand have _wasSeleted set. They then check
 * rules through GameManager (CanThrowCard, CanSendCard, XepCacPhom, GuiBaiNew) and show a modal
 * instead of sending when a check fails. CardSend carries one card-to-send entry, and
 * GuiBai_OnClick turns a list of them into the request payload.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Casino.TaLa
{
	/// <summary>
	/// The parameterless constructor sets every field to -1. ToString joins the three values with
	/// commas, so card 12 sent to seat 2, phom 0 prints "12, 2, 0".
	/// </summary>
	public class CardSend
	{
		public int CardToSend;
		public int SendToNoPlayer;
		public int IndexOfPhom;
		public CardSend()
		{
			this.CardToSend = -1;
			this.SendToNoPlayer = -1;
			this.IndexOfPhom = -1;
		}
		public CardSend(int cardtosend, int sendtoplayer, int indexofphom)
		{
			this.CardToSend = cardtosend;
			this.SendToNoPlayer = sendtoplayer;
			this.IndexOfPhom = indexofphom;
		}

		public override string ToString ()
		{
			return CardToSend + ", " + SendToNoPlayer + ", " + IndexOfPhom;
		}
	}

	public class ButtonManager : MonoBehaviour
	{
		public void Back_OnClick ()
		{
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			gm.PlayerLeaveRoom();
		}

		public void Camera_OnClick ()
		{
			CaptureScreen cs = GameObject.FindGameObjectWithTag ("CaptureDialog").GetComponent<CaptureScreen>();
			// The yyyyMMddHHmmss stamp is precise to the second, so two captures within the same
			// second get the same file name.
			cs.filename = string.Format("TaLa_{0}.png", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
			cs.Show ();
		}

		public void NapTien_OnClick ()
		{
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			gm.ShowCashAffect (0, "an roi", 1000);
			gm.ShowCashAffect (1, "may ha buoi", -900);
			gm.ShowCashAffect (2, "cho mai", 800);
			gm.ShowCashAffect (3, "cung", 700);
			QuickSMS.Show ();
		}

		public void Chat_OnClick ()
		{
			ChatManager cm = GameObject.FindGameObjectWithTag ("ChatManager").GetComponent<ChatManager> ();
			cm.Show ();
		}

		public void Setting_OnClick ()
		{
			SettingDialog sd = GameObject.FindGameObjectWithTag ("SettingControl").GetComponent<SettingDialog> ();
			sd.Show ();
		}

		public void Ready_OnClick ()
		{
			Commons.WriteLog ("Ready_OnClick");
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager>();
			// Stops GameManager's auto-ready and hides the ready button before the manual
			// PLAYER_READY request is sent.
			gm.CancelAutoReady();
			gm._btnReady.gameObject.SetActive (false);
			ISFSObject p = SFSObject.NewInstance();
			p.PutBool("isReady", true);
			SmartFox sfs = Scripts.Network.ConnectionManager.Connection;
			sfs.Send (new ExtensionRequest ("PLAYER_READY", p, sfs.LastJoinedRoom));
		}

		public void XepBai_OnClick ()
		{
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			gm.AutoCardSort ();
		}

		public void DanhBai_OnClick ()
		{
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			int index = -1, numselect = 0;
			// Card numbers are 1-based, so card n is found at _cards[n - 1]. The loop counts
			// selected cards and keeps the position of the last one, so index is only used once
			// exactly one card is selected.
			for (int i = 0; i < gm._players[0].CardInHand.Count; i++) {
				int cardnum = gm._players [0].CardInHand [i];
				Card card = gm._cards [cardnum - 1].GetComponent<Card> ();
				if (card._wasSeleted) {
					index = i;
					numselect++;
				}
			}
			if (numselect <= 0) {
				gm.ShowModal ("Chưa chọn lá bài để đánh");
				return;
			} else if (numselect > 1) {
				gm.ShowModal("Chỉ được chọn 1 lá bài để đánh");
				return;
			}
			int cardnumselected = gm._players [0].CardInHand [index];
			Card selectedCard = gm._cards [cardnumselected - 1].GetComponent<Card> ();
			if (selectedCard._wasSeleted) {
				// CanThrowCard may be evaluated twice. A result of -1 or -2 blocks the throw with
				// a modal, and any other value lets it through.
				if (gm.CanThrowCard(cardnumselected) == -1) {
					gm.ShowModal ("Không thể đánh lá bài này do là phỏm với lá bài đã ăn");
					return;
				} else if (gm.CanThrowCard(cardnumselected) == -2) {
					gm.ShowModal ("Bạn phải hạ phỏm tương ứng với cây ăn đã");
					return;
				}

				// All three play buttons are hidden before PLAYER_THROW_CARD is sent.
				gm._btnDanhBai.SetActive (false);
				gm._btnGuiBai.SetActive (false);
				gm._btnHaBai.SetActive (false);
				ISFSObject sfsObject = SFSObject.NewInstance();
				sfsObject.PutInt("cardInAction", cardnumselected);
				var sfs = Scripts.Network.ConnectionManager.Connection;
				sfs.Send(new ExtensionRequest("PLAYER_THROW_CARD", sfsObject, sfs.LastJoinedRoom));
			}
		}

		public void AnBai_OnClick ()
		{
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			gm._btnAnBai.SetActive (false);
			gm._btnBocBai.SetActive (false);

			// The seat at _totalPlayer - 1 is taken as the thrower, and its newest CardThrow entry
			// is the card to eat. With 4 players this is _players[3]. CardThrow there must be
			// non-empty, or the index becomes -1.
			int noPlayerthrowcard = gm._totalPlayer - 1;
			int cardtoeat = gm._players [noPlayerthrowcard].CardThrow [gm._players [noPlayerthrowcard].CardThrow.Count - 1];

			// The eaten card is stored in gm._cardInAction as well as sent with PLAYER_EAT_CARD.
			gm._cardInAction = cardtoeat;
			ISFSObject sfsObject = SFSObject.NewInstance();
			sfsObject.PutInt("cardInAction", cardtoeat);
			var sfs = Scripts.Network.ConnectionManager.Connection;
			sfs.Send(new ExtensionRequest("PLAYER_EAT_CARD", sfsObject, sfs.LastJoinedRoom));
		}

		public void BocBai_OnClick ()
		{
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			gm._btnAnBai.SetActive (false);
			gm._btnBocBai.SetActive (false);

			var sfs = Scripts.Network.ConnectionManager.Connection;
			// PLAYER_ADD_CARD carries an empty payload, so the room is the only context sent.
			sfs.Send(new ExtensionRequest("PLAYER_ADD_CARD", new SFSObject(), sfs.LastJoinedRoom));
		}

		public void HaBai_OnClick ()
		{
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			List<int> cardlist = new List<int> ();
			for (int i = 0; i < gm._players [0].CardInHand.Count; i++) {
				int cardnum = gm._players [0].CardInHand [i];
				Card card = gm._cards [cardnum - 1].GetComponent<Card> ();
				if (card._wasSeleted) {
					cardlist.Add (cardnum);
				}
			}
			// Works on a copy of CardEat and drops each eaten card that is already inside one of
			// the player's CardFlip groups. The i-- keeps the loop on the element that shifted
			// into the removed slot. For example, eaten [5, 20] with 5 already flipped leaves
			// [20].
			List<int> cardeat = new List<int> (gm._players [0].CardEat);
			for (int i = 0; i < cardeat.Count; i++) {
				bool check = false;
				for (int j = 0; j < gm._players [0].CardFlip.Count; j++) {
					if (gm._players [0].CardFlip [j].Contains (cardeat [i])) {
						check = true;
						break;
					}
				}
				if (check) {
					cardeat.RemoveAt (i);
					i--;
				}
			}
			// Only the last arrangement from XepCacPhom is checked, so it needs at least one
			// entry. It must have empty Ca and Le and at least one phom, or the choice is
			// rejected. Each phom is sent as cardFlipPhom inside the cardFlip array.
			List<CardSort> phomtuple = gm.XepCacPhom (cardlist, cardeat);
			int pos = phomtuple.Count - 1;
			if (phomtuple [pos].Ca.Count == 0 && phomtuple [pos].Le.Count == 0 && phomtuple [pos].Phom.Count > 0) {
				List<List<int>> phom = new List<List<int>> (phomtuple [pos].Phom);
				ISFSArray sfsArray = new SFSArray ();
				for (int i = 0; i < phom.Count; i++) {
					ISFSObject sfsObj = new SFSObject ();
					sfsObj.PutIntArray ("cardFlipPhom", phom [i].ToArray ());
					sfsArray.AddSFSObject (sfsObj);
				}
				ISFSObject sfsObject = SFSObject.NewInstance ();
				sfsObject.PutSFSArray ("cardFlip", sfsArray);
				var sfs = Scripts.Network.ConnectionManager.Connection;
				sfs.Send (new ExtensionRequest ("PLAYER_FLIP_CARD", sfsObject, sfs.LastJoinedRoom));
			} else {
				gm.ShowModal ("Phỏm bạn chọn không hợp lệ");
			}
		}

		public void GuiBai_OnClick ()
		{
			GameManager gm = GameObject.FindGameObjectWithTag ("GameManager").GetComponent<GameManager> ();
			// Sending requires that it is this seat's turn, at least one phom is already flipped,
			// and CardThrow holds exactly three cards.
			if (gm._noPlayer != gm._curNoPlayer || gm._players [0].CardFlip.Count == 0 || gm._players[0].CardThrow.Count != 3) {
				gm.ShowModal ("Lựa chọn của bạn không hợp lệ!!!");
				return;
			}
			List<int> cardlist = new List<int> ();
			for (int i = 0; i < gm._players [0].CardInHand.Count; i++) {
				int cardnum = gm._players [0].CardInHand [i];
				Card card = gm._cards [cardnum - 1].GetComponent<Card> ();
				if (card._wasSeleted) {
					// check chọn bài nằm trong phỏm với bài đã ăn
					int checkCardplayer = gm.CanSendCard (cardnum);
					// A result of -1 or -2 aborts the whole send with a modal, 0 queues the card,
					// and any other result leaves the card out of cardlist.
					if (checkCardplayer == -1) {
						gm.ShowModal ("Lá bài bạn chọn nằm trong phỏm với lá bài đã ăn!!!");
						return;
					} else if(checkCardplayer == -2) {
						gm.ShowModal ("Bạn chưa được phép gửi bài");
						return;
					} else if (checkCardplayer == 0) {
						cardlist.Add (cardnum);
					}
				}
			}
			// GuiBaiNew must return one CardSend per queued card, or the send is rejected. With
			// nothing queued, both counts are 0 and an empty cardSend array is sent. Each entry
			// becomes an object holding cardToSend, sendToNoPlayer and indexOfPhom.
			List<CardSend> tuple = gm.GuiBaiNew (cardlist);
			if (tuple.Count == cardlist.Count) {
				ISFSArray sfsArray = new SFSArray ();
				for (int i = 0; i < tuple.Count; i++) {
					ISFSObject sfsObj = new SFSObject ();
					sfsObj.PutInt("cardToSend", tuple [i].CardToSend);
					sfsObj.PutInt ("sendToNoPlayer", tuple [i].SendToNoPlayer);
					sfsObj.PutInt ("indexOfPhom", tuple [i].IndexOfPhom);
					sfsArray.AddSFSObject (sfsObj);
				}
				ISFSObject sfsObject = SFSObject.NewInstance();
				sfsObject.PutSFSArray("cardSend", sfsArray);
				var sfs = Scripts.Network.ConnectionManager.Connection;
				sfs.Send(new ExtensionRequest("PLAYER_SEND_CARD", sfsObject, sfs.LastJoinedRoom));
			} else {
				gm.ShowModal ("Lá bài bạn chọn không hợp lệ");
			}
		}

		public void MakeException_OnClick ()
		{
		}
	}
}
