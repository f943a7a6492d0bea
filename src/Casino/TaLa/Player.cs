/*
 * Holds one seat's card-game state: seat number, an owner flag that shows or hides a marker image,
 * and per-round card lists. SetPlayerExtraInfo and Leave both reset the lists through
 * ClearGameInfo. SetFlipCardHighLight finds the card objects through the GameManager-tagged object
 * and toggles their highlight.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Core;
using Sfs2X.Requests;

namespace Casino.TaLa {
	public class Player : BasePlayer {

		public GameObject[] EatCardBackground;
		public Image progressTimer;

		public Image imgChuPhong;

		public int NoPlayer;

		public List<int> CardInHand = new List<int>();					// bai tren tay
		public List<int> CardThrow = new List<int>();						// bai da danh

		public List<int> CardEat = new List<int>();						// bai da an

		/// <summary>
		/// Each inner list is one group of card numbers, addressed by index in
		/// SetFlipCardHighLight.
		/// </summary>
		public List<List<int>> CardFlip = new List<List<int>>();				// bai lat

		public List<CardSort> _listCardSort = new List<CardSort>();

		private bool _isOwner = false;
		public bool isOwner {
			get {
				return _isOwner;
			}

			// The setter also toggles imgChuPhong, so imgChuPhong must be assigned before isOwner
			// is first set.
			set {
				_isOwner = value;
				imgChuPhong.gameObject.SetActive (value);
			}
		}


		public void SetPlayerExtraInfo(int noPlayer, bool isChuPhong) {
			isOwner = isChuPhong;
			NoPlayer = noPlayer;

			ClearGameInfo ();
		}

		public void ClearGameInfo() {
			// The lists are replaced with new ones rather than cleared, so any old list references
			// held elsewhere keep their contents.
			CardInHand = new List<int> ();
			CardThrow = new List<int> ();
			CardEat = new List<int> ();
			CardFlip = new List<List<int>> ();

			_listCardSort = new List<CardSort> ();
		}

		public override void Leave() {
			NoPlayer = -1;
			ClearGameInfo ();

			base.Leave ();
		}

		public void SetFlipCardHighLight(int idx, bool isHighlight) {
			// An out-of-range group index is ignored silently.
			if (idx < 0 || CardFlip.Count <= idx)
				return;

			GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
			for (int i = 0; i < CardFlip [idx].Count; i++) {
				int number = CardFlip [idx] [i];
				// Card numbers are 1-based, so number 1 maps to _cards[0].
				Card card = gameManager._cards [number - 1].GetComponent<Card> ();
				card.SetHighlight (isHighlight);
			}
		}
	}
}
