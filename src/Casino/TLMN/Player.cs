/*
 * Keeps per-seat table state on top of BasePlayer: seat number, confirm flag, cards in hand, and
 * two flags whose setters also update the UI. SetPlayerExtraInfo applies incoming values, keeping
 * the confirm and BoLuot values only when IsReady, then resets per-game visuals. Leave clears the
 * same state before handing off to the base.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Casino.TLMN
{
	public class Player : BasePlayer
	{
		public Image imgBoLuot;
		public GameObject cardBack;
		public Image progressTimer;
		public Image imgChuPhong;
		public int NoPlayer;
		public bool IsConfirm;

		public List<int> CardInHand = new List<int>();

		private bool _boLuot, _isOwner;

		public bool BoLuot
		{
			get
			{
				return _boLuot;
			}
			set
			{
				_boLuot = value;
				// Color is a struct, so the child Image's tint is copied, its alpha set to 0.5
				// when BoLuot is true or 1.0 when false, and then written back.
				Color c = imgAvatar.transform.Find("Image").GetComponent<Image>().color;
				if (value) {
					imgBoLuot.gameObject.SetActive (true);
					c.a = 0.5f;
				} else {
					imgBoLuot.gameObject.SetActive (false);
					c.a = 1.0f;
				}
				imgAvatar.transform.Find("Image").GetComponent<Image>().color = c;
			}
		}

		public bool isOwner
		{
			get
			{
				return _isOwner;
			}
			set
			{
				_isOwner = value;
				imgChuPhong.gameObject.SetActive (value);
			}
		}

		public void SetPlayerExtraInfo(int noPlayer, bool isConfirm, bool boLuot, bool isChuPhong)
		{
			isOwner = isChuPhong;
			NoPlayer = noPlayer;
			// For a player who is not ready, both flags are cleared, which also hides imgBoLuot
			// and restores full avatar alpha.
			if (IsReady)
			{
				IsConfirm = isConfirm;
				BoLuot = boLuot;
			} else {
				IsConfirm = false;
				BoLuot = false;
			}
			ClearGameInfo ();
		}

		public void ClearGameInfo()
		{
			// A new list replaces the old one rather than clearing it, so a caller still holding
			// the previous list keeps its contents.
			CardInHand = new List<int> ();
			progressTimer.fillAmount = 0.0f;
			cardBack.SetActive (false);
		}

		public override void Leave()
		{
			NoPlayer = -1;
			IsConfirm = false;
			ClearGameInfo ();
			base.Leave ();
		}
	}
}
