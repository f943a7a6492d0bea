/*
 * Holds one past round as a clickable list entry and fetches its bet details from the SmartFox
 * server on demand. Init stores the round number, time and three dice, colours the entry by their
 * sum, and empties the cached bet lists. ViewDetail_OnClick sends a GET_HISTORY_DETAIL request the
 * first time it runs. ResponseReceived accepts the reply only for this entry's phienID, and
 * ShowResult fills both lists, marks them loaded, and hands this object to the
 * HistoryDetailManager found by tag.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using System.Collections.Generic;
using Scripts.Network;

namespace Casino.TaiXiu
{
    public class TaiXiuHistory : MonoBehaviour
    {
        SmartFox sfs;
        public int phienID;
        public string thoiGian;
        public List<int> ketQua;
        public List<DatCuoc> xiuCuocList;
        public List<DatCuoc> taiCuocList;
        bool isLoaded;

        private void Awake()
        {
            // Without an initialized connection, the login scene is loaded and no listener is
            // added; sfs then stays null, which OnDestroy checks before unsubscribing.
            if (ConnectionManager.IsInitialized)
            {
                sfs = ConnectionManager.Connection;
            }
            else
            {
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
                return;
            }
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
        }

        private void OnDestroy()
        {
            if (sfs != null)
            {
                sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            }
        }

        void ResponseReceived(BaseEvent evt)
        {
            string dataCmd = (string)evt.Params["cmd"];
            ISFSObject pars = (ISFSObject)evt.Params["params"];
            if (dataCmd == "GET_HISTORY_DETAIL")
            {
                if (pars.GetBool("status"))
                {
                    int pID = pars.GetInt("phienID");
                    // Every entry listens to the same responses, so matching phienID keeps each
                    // entry from showing another entry's reply.
                    if (phienID == pID)
                    {
                        ShowResult(pars);
                    }
                }
            }
        }

        public void Init(int _phienID, string _thoiGian, string _ketQua)
        {
            phienID = _phienID;
            thoiGian = _thoiGian;
            // Only the first three characters are read, each as a digit: "345" gives 3, 4, 5 with
            // a sum of 12, which picks the CoinSap sprite; sums of 10 or less pick CoinNgua.
            ketQua = new List<int> { (int)char.GetNumericValue(_ketQua[0]), (int)char.GetNumericValue(_ketQua[1]), (int)char.GetNumericValue(_ketQua[2]) };
            // set color
            int score = ketQua[0] + ketQua[1] + ketQua[2];
            if (score <= 10)
            {
                GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/XocDia/CoinNgua");
            }
            else
            {
                GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/XocDia/CoinSap");
            }

            // The lists are recreated and isLoaded is cleared so the next click requests details
            // again; ShowResult(ISFSObject) appends to these lists, so Init must run first.
            xiuCuocList = new List<DatCuoc>();
            taiCuocList = new List<DatCuoc>();
            isLoaded = false;
        }

        public void ViewDetail_OnClick()
        {
            // Once the details are loaded, the cached lists are shown again without another server
            // request.
            if (!isLoaded)
            {
                ISFSObject gameInfoData = new SFSObject();
                gameInfoData.PutInt("phienID", phienID);
                SmartFox connection = ConnectionManager.Connection;
                connection.Send(new ExtensionRequest("GET_HISTORY_DETAIL", gameInfoData, connection.LastJoinedRoom));
                Waiting.Start();
            }
            else
            {
                ShowResult();
            }
        }

        public void ShowResult(ISFSObject pars)
        {
            // Each array entry becomes one DatCuoc appended to the list for its side; the server's
            // refundCash field is stored in refunCash.
            ISFSArray xiuBetList = pars.GetSFSArray("xiuBetList");
            for (int i = 0; i < xiuBetList.Count; i++)
            {
                ISFSObject user = xiuBetList.GetSFSObject(i);
                DatCuoc datCuoc = new DatCuoc();

                datCuoc.kieuCuoc = (CuocType)user.GetInt("kieuCuoc");
                datCuoc.thoiGian = user.GetUtfString("thoiGian");
                datCuoc.displayName = user.GetUtfString("displayName");
                datCuoc.betCash = user.GetDouble("betCash");
                datCuoc.refunCash = user.GetDouble("refundCash");

                xiuCuocList.Add(datCuoc);
            }

            ISFSArray taiBetList = pars.GetSFSArray("taiBetList");
            for (int i = 0; i < taiBetList.Count; i++)
            {
                ISFSObject user = taiBetList.GetSFSObject(i);
                DatCuoc datCuoc = new DatCuoc();

                datCuoc.kieuCuoc = (CuocType)user.GetInt("kieuCuoc");
                datCuoc.thoiGian = user.GetUtfString("thoiGian");
                datCuoc.displayName = user.GetUtfString("displayName");
                datCuoc.betCash = user.GetDouble("betCash");
                datCuoc.refunCash = user.GetDouble("refundCash");

                taiCuocList.Add(datCuoc);
            }
            isLoaded = true;
            ShowResult();
        }

        public void ShowResult()
        {
            // Requires an active object tagged HistoryDetailManager that carries that component.
            HistoryDetailManager hm = GameObject.FindGameObjectWithTag("HistoryDetailManager").GetComponent<HistoryDetailManager>();
            hm.Show(this);
        }
    }
}
