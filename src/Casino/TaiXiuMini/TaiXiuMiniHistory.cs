/*
 * Each instance stands for one past round in a history list. Init stores the round id, time and
 * three result digits, picks a sprite from their sum, and resets the two bet lists. The first
 * click sends an extension request for that round's bet details. ResponseReceived, listening on
 * the shared connection from Awake until OnDestroy, fills the lists when the reply's status is
 * true and its round id matches. Init must run before a click, since it creates the lists and sets
 * the detail manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections.Generic;
namespace Casino.TaiXiuMini {
	public class TaiXiuMiniHistory : MonoBehaviour {
		SmartFox sfs;
		HistoryDetailManager historyDetail;
		public int phienID;
		public string thoiGian;
		public List<int> ketQua;
        public List<DatCuoc> xiuCuocList;
        public List<DatCuoc> taiCuocList;
		private bool isLoaded;
		private void Awake(){
            if(!Scripts.Network.ConnectionManager.IsInitialized)
            {
                return;
            }
            sfs = Scripts.Network.ConnectionManager.Connection;
			sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
		}
		private void OnDestroy(){
			if(sfs != null)
				sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
		}
		private void ResponseReceived(BaseEvent evt){
		
			string cmd = (string)evt.Params["cmd"];
			SFSObject pars = (SFSObject)evt.Params["params"];
            if (cmd == "TAIXIU_HISTORY_DETAIL")
			{
				
                bool success = pars.GetBool("status");
                if (success)
                {
                    int response_phienID = pars.GetInt("phienID");
                    // Every history entry receives every reply of this command, so only the entry
                    // whose round id matches the reply shows it.
                    if (phienID == response_phienID)
                    {
                        ShowResult(pars);
                    }
                }
			}
		}
		
		public void Init(int _phienID, string _thoiGian, string _ketQua, HistoryDetailManager hdm){
			phienID = _phienID;
			thoiGian = _thoiGian;
			// _ketQua needs at least three characters, and each should be a digit, since
			// char.GetNumericValue returns -1 for a non-digit.
			ketQua = new List<int>(){(int) char.GetNumericValue(_ketQua[0]),(int) char.GetNumericValue(_ketQua[1]),(int) char.GetNumericValue(_ketQua[2])};
			int tong = ketQua[0] + ketQua[1] + ketQua[2];
			// Sums of 10 or less pick the xiu sprite; for example "356" gives 3+5+6 = 14, which
			// picks the tai sprite.
			if(tong <= 10)
				GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/TaiXiu/tx_ls_xiu");
			else
				GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/TaiXiu/tx_ls_tai");
            xiuCuocList = new List<DatCuoc>();
            taiCuocList = new List<DatCuoc>();
            // Cleared here so the first click after Init always fetches details from the server.
            isLoaded = false;
		
			historyDetail = hdm;
		}

        public void ViewDetail_OnClick()
        {
            if (isLoaded)
            {
                ShowResult();
                return;
            }
            ISFSObject pars = SFSObject.NewInstance();
            pars.PutInt("phienID", phienID);
            sfs.Send(new ExtensionRequest("TAIXIU_HISTORY_DETAIL", pars));
            Waiting.Start();
        }

        public void ShowResult(ISFSObject pars)
        {
            // Bets are appended without clearing, and the server key refundCash is stored in
            // refunCash.
            ISFSArray xiubetList = pars.GetSFSArray("xiuBetList");
            for (int i = 0; i < xiubetList.Count; i++)
            {

                ISFSObject o = xiubetList.GetSFSObject(i);
                DatCuoc datcuoc = new DatCuoc();
                datcuoc.kieuCuoc = (CuocType)o.GetInt("kieuCuoc");
                datcuoc.thoiGian = o.GetUtfString("thoiGian");
                datcuoc.displayName = o.GetUtfString("displayName");
                datcuoc.betCash = o.GetDouble("betCash");
                datcuoc.refunCash = o.GetDouble("refundCash");
                xiuCuocList.Add(datcuoc);
            }
            ISFSArray taibetList = pars.GetSFSArray("taiBetList");
            for (int i = 0; i < taibetList.Count; i++)
            {
                ISFSObject o = taibetList.GetSFSObject(i);
                DatCuoc datcuoc = new DatCuoc();
                datcuoc.kieuCuoc = (CuocType)o.GetInt("kieuCuoc");
                datcuoc.thoiGian = o.GetUtfString("thoiGian");
                datcuoc.displayName = o.GetUtfString("displayName");
                datcuoc.betCash = o.GetDouble("betCash");
                datcuoc.refunCash = o.GetDouble("refundCash");
                taiCuocList.Add(datcuoc);
            }
            // Once cached, later clicks reuse these lists instead of sending the request again.
            this.isLoaded = true;
            this.ShowResult();
        }

        public void ShowResult()
		{
            historyDetail.Show(this);
        }
	}
}
