/*
 * Shows a list panel filled from the server's "DAILY" reply. Awake subscribes ResponseReceived to
 * SmartFox extension responses, but only if ConnectionManager is already initialized. Show opens
 * the panel with a scale-up animation, starts the waiting indicator and sends the "DAILY" request.
 * The reply stops the indicator and passes its payload to LoadDaiLy, which rebuilds lstDaiLy and
 * then calls BindDaiLy to create one prefab row per entry. Hide and the two click handlers shrink
 * the panel and then deactivate PanelHolder.
 */
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Game
{
    /// <summary>
    /// Marked Serializable so Unity can serialize and show instances when they are used as fields.
    /// </summary>
    [Serializable]
    public class TyGiaDoiThuongItem
    {
        public int index;
        public string loaiThe;
        public double giaBan;
        public string dvGiaBan;
        public double giaThe;
        public string donviThe;
        public double minCashToExchange;
        /// <summary>
        /// A UnityEvent, so handlers can be wired in the inspector.
        /// </summary>
        public Button.ButtonClickedEvent btnClick;
        public string itemId;
    }

    [Serializable] 
    public class GiaoDichDoiThuongItem
    {
        public int index;
        public string loaiThe;
        public double giaBan;
        public string dvGiaBan;
        public double giaThe;
        public string donviThe;
        public string serial;
        public string code;
        public string ngayHetHan;
        public string ngayMua;
        public string id;
        public string trangThaiDuyet;
        public int trangThaiDoc;
    }

    public class CasinoDaiLy : MonoBehaviour
    {
        public GameObject PanelHolder;
        public GameObject PanelContentHolder;

        //panel thong tin
        public RectTransform RectDaiLyContent;
        /// <summary>
        /// Stays null when Awake returns early, and then no response listener is ever registered.
        /// </summary>
        private SmartFox sfs;
        /// <summary>
        /// Unity serializes this public list, so it exists before LoadDaiLy clears it; each "DAILY"
        /// reply replaces its contents.
        /// </summary>
        public List<DaiLyItem> lstDaiLy;
        public string CurrencyCode;

        private ModalPanel modalPanel;
        /// <summary>
        /// Picks the space used by Hide_OnClick: raw screen pixels for an overlay canvas, otherwise
        /// world points through the main camera.
        /// </summary>
        public bool isCanvasOverlay;
        public String phoneOS = "";
        private void Awake()
        {
            // Without an initialized connection the method returns here, so phoneOS keeps its
            // empty default.
            if (ConnectionManager.IsInitialized)
            {
                sfs = ConnectionManager.Connection;
            }
            else
            {
                return;
            }
            // Receives every extension response; ResponseReceived filters them by command name.
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

            phoneOS = "GS";
        }

        // Use this for initialization
        void Start()
        {

        }

        private void ResponseReceived(BaseEvent evt)
        {
            // Casts assume the event carries "cmd" and "params" entries of these types.
            string cmd = (string)evt.Params["cmd"];
            Commons.WriteLog("ResponseReceived: " + cmd);
            SFSObject pars = (SFSObject)evt.Params["params"];
            switch (cmd)
            {
                // All other commands fall through and are ignored.
                case "DAILY"://daily list
                    Waiting.Stop();
                    LoadDaiLy(pars);
                    break;
            }
        }

        public void Close_OnClick()
        {
            StartCoroutine(Hide());
        }

        public void Hide_OnClick()
        {
            // Depends on the hierarchy: the clickable area is the first child three levels below
            // PanelHolder.
            RectTransform rect = PanelHolder.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>();
            Vector2 mousePos = isCanvasOverlay ? (Vector2)Input.mousePosition : (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);

            // GetWorldCorners returns bottom-left at index 0 and top-right at index 2. With x from
            // 100 to 500, a click at x=50 hides the panel and a click at x=300 inside the y range
            // does not.
            if (mousePos.x < corners[0].x || mousePos.x > corners[2].x || mousePos.y < corners[0].y || mousePos.y > corners[2].y)
            {
                StartCoroutine(Hide());
            }
        }

        public void Show()
        {
            Waiting.Start();
            modalPanel = ModalPanel.Instance();
            CurrencyCode = "gold";
            PanelHolder.SetActive(true);
            GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
            // Starts at zero scale so the coroutine can grow it to one over 0.3 seconds.
            _panelContent.transform.localScale = Vector3.zero;
            // Moving this object to the last sibling makes it draw above its siblings.
            this.transform.SetAsLastSibling();

            StartCoroutine(Commons.MoveObjectToPos(_panelContent, _panelContent.transform.position, Vector3.one, 0.3f));

            ISFSObject outData = SFSObject.NewInstance();
            string tyGiaType = "";
            outData.PutUtfString("tyGiaType", tyGiaType);
            // The reply arrives asynchronously in ResponseReceived under the same "DAILY" command.
            ConnectionManager.SendRequest("DAILY", outData);

        }

        public IEnumerator Hide()
        {

            GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
            // Forces full scale first, so the shrink always starts from one.
            _panelContent.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject, _panelContent.transform.position, Vector3.zero, 0.3f));
            // Waits 0.4 seconds, longer than the 0.3-second animation, so the panel is deactivated
            // only after it has shrunk.
            yield return new WaitForSeconds(0.4f);
            PanelHolder.SetActive(false);
        }

        void GetInfo()
        {
            Waiting.Start();
        }

        public void LoadDaiLy(SFSObject pars)
        {
            // Destroy takes effect at the end of the frame, so the children can still be
            // enumerated while they are being destroyed.
            foreach (Transform child in RectDaiLyContent.transform)
            {
                Destroy(child.gameObject);
            }
            lstDaiLy.Clear();
            // Expects an "items" array. Keys are case-sensitive, such as "userName" and "userID"
            // below.
            ISFSArray items = pars.GetSFSArray("items");
            for (int i = 0; i < items.Count; i++)
            {
                ISFSObject itemobj = items.GetSFSObject(i);
                DaiLyItem dailyItem = new DaiLyItem();
                dailyItem.name = itemobj.GetUtfString("name");
                dailyItem.username = itemobj.GetUtfString("userName");
                dailyItem.phone = itemobj.GetUtfString("phone");
                dailyItem.address = itemobj.GetUtfString("address");
                dailyItem.userid = itemobj.GetUtfString("userID");
                dailyItem.status = itemobj.GetInt("status");
                dailyItem.fee = itemobj.GetDouble("fee");
                lstDaiLy.Add(dailyItem);
            }
            BindDaiLy();
        }

        public void BindDaiLy()
        {
            foreach (DaiLyItem item in lstDaiLy)
            {
                // Loads and instantiates the row prefab from Resources once per entry.
                GameObject prefabPlayer = (GameObject)Instantiate(Resources.Load("Prefaps/NapTien/btnDaiLy"));
                DaiLyEntity daily = prefabPlayer.GetComponent<DaiLyEntity>();
                daily.txtName.text = item.name;
                daily.txtUserName.text = item.username;
                daily.txtPhone.text = item.phone;
                daily.txtAddress.text = item.address;
                // The row's button is hidden for every entry in this list.
                daily.button.gameObject.SetActive(false);

                //set parent 
                prefabPlayer.transform.SetParent(RectDaiLyContent);
                prefabPlayer.transform.localScale = new Vector3(1, 1, 0);
                // SetParent keeps the world transform by default, so local z is reset to 0 to keep
                // the row in the content plane.
                Vector3 pos = prefabPlayer.transform.localPosition;
                pos.z = 0f;
                prefabPlayer.transform.localPosition = pos;

            }
        }
    }
}
