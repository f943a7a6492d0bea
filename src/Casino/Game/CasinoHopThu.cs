/*
 * Drives a two-tab mail panel: tab 1 lists news entries and tab 2 lists the user's emails, both
 * loaded from the SmartFox server. Show opens the panel with a scale-up animation and picks tab 2
 * when there are unread emails. BtnTab_OnClick sends the list request, and ResponseReceived routes
 * each extension reply to BindThongBao or BindEmails, which rebuild the data lists and the
 * instantiated row objects. Row buttons open detail views or a delete confirmation, and
 * emailIDSelected carries the chosen email from the click to the request. After delete and bulk
 * replies the inbox reloads, and after those and single read replies updateEmailCount is invoked.
 */
using UnityEngine;
using System.Collections;
using Sfs2X.Core;
using Sfs2X.Entities;
using System;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine.UI;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Casino.Game{
    /// <summary>
    /// One inbox row built by BindEmails from parallel server arrays; showDetail and deleteEmail
    /// are assigned directly as the row's button onClick events.
    /// </summary>
    [System.Serializable]
    public class EmailItem
    {
        public string title;
        public string nguoigui;
        public string ngaygui;
        public string des;
        public int id;
        public string relate_id;
        /// <summary>
        /// Filled from the sender user ID array, and passed to ShowEmailDetail as replyToUID.
        /// </summary>
        public int toUserID;
        /// <summary>
        /// A value of 0 draws the row in colorNew; any other value uses colorOld.
        /// </summary>
        public int status;
        public Button.ButtonClickedEvent showDetail;
        public Button.ButtonClickedEvent deleteEmail;
    }

    /// <summary>
    /// One news row built by BindThongBao; only title, des and url are filled there, and
    /// showNewDetail becomes the row button's onClick.
    /// </summary>
    [System.Serializable]
    public class NewsItem
    {
        public int id;
        public string title;
        public string des;
        public bool isShowed;
        public string date;
        public string url;
        public Button.ButtonClickedEvent showNewDetail;
    }

    public class CasinoHopThu : MonoBehaviour
    {
        #region UnityEditor
        public GameObject PanelHolder;
        public GameObject PanelContentHolder;

        public Button btnTabThongBao, btnTabInbox;
        public Button btnBack, btnDeleteAllEmail, btnReadAllEmail, btnGoto;

        public GameObject PanelThongBaoHolder;
        public GameObject PanelThongBaoDetailHolder;
        public GameObject PanelInboxHolder;
        public GameObject PanelInboxDetailHolder;

        public RectTransform RecThongBaoContent;
        public RectTransform RecInboxContent;
        #endregion
        /// <summary>
        /// Shared connection taken in Awake; it stays null if the connection manager was not
        /// initialized.
        /// </summary>
        private SmartFox sfs;

        public List<EmailItem> lstInbox = new List<EmailItem>();
        public List<NewsItem> lstThongBao = new List<NewsItem>();
        public GameObject btnThongBaoEntity, btnInboxEntity;

        /// <summary>
        /// 1 selects the news tab and 2 the inbox; emailIDSelected is the email that deleteOK_Click
        /// will delete.
        /// </summary>
        public int selectedTabIndex = 1, emailIDSelected;
        /// <summary>
        /// Assigned in Show, so the confirm methods need Show to have run first.
        /// </summary>
        private ModalPanel modalPanel;

        public Text txtTitle;
        public Text emailNguoiGui, emailNoiDung, emailTieuDe, emailCreatedTime;
        public Button emailDelete;

        public Text thongBaoTieuDe, thongBaoNoiDung, thongBaoCreatedTime;
        public string gotoUrl;

        public bool isCanvasOverlay = false;

        /// <summary>
        /// Optional callback run after delete and read replies so outside code can refresh an
        /// unread count.
        /// </summary>
        public Action updateEmailCount;

        public Color32 colorNew = new Color32(255, 0, 255, 255);
        public Color32 colorOld = new Color32(0, 255, 0, 255);

        void Awake()
        {
            // Without an initialized connection the scene switches to Login and no response
            // listener is registered.
            if (ConnectionManager.IsInitialized)
                sfs = ConnectionManager.Connection;
            else
            {
                AutoFade.LoadLevel("Login");
                return;
            }
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
        }

        private void ResponseReceived(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];

            // Commands whose failed replies only stop the waiting indicator; the list is rebuilt
            // on every event.
            List<string> NotificationCmds = new List<string>();
            NotificationCmds.Add("GET_THONG_BAO");
            NotificationCmds.Add("GET_EMAIL_LIST");
            NotificationCmds.Add("POST_EMAIL_DELETE");
            NotificationCmds.Add("POST_EMAIL_READ");
            NotificationCmds.Add("POST_EMAIL_DELETE_ALL");
            NotificationCmds.Add("POST_EMAIL_READ_ALL");

            Commons.WriteLog("ResponseReceived: Hop Thu " + cmd);
            SFSObject thongBaoResponse = (SFSObject)evt.Params["params"];

            // A failed status on one of these commands ends handling here; other commands have no
            // case in the switch below, so they are ignored either way.
            bool resultStatus = thongBaoResponse.GetBool("status");
            if (!resultStatus)
            {
                if (NotificationCmds.Contains(cmd))
                {
                    Waiting.Stop();
                    return;
                }
            }
            switch (cmd)
            {
                case "GET_THONG_BAO":
                    {
                        Waiting.Stop();
                        BindThongBao(thongBaoResponse);
                        break;
                    }
                case "GET_EMAIL_LIST":
                    {
                        Waiting.Stop();
                        BindEmails(thongBaoResponse);
                        break;
                    }
                // Delete, delete-all and read-all replies reload the inbox through
                // BtnTab_OnClick(2), which restarts the waiting indicator until GET_EMAIL_LIST
                // arrives; a single read reply only updates the count.
                case "POST_EMAIL_DELETE":
                    {
                        Waiting.Stop();
                        BtnTab_OnClick(2);
                        CallBackUpdateEmailCount();
                        break;
                    }
                case "POST_EMAIL_READ":
                    {
                        Waiting.Stop();
                        CallBackUpdateEmailCount();
                        break;
                    }
                case "POST_EMAIL_DELETE_ALL":
                    {
                        Waiting.Stop();
                        BtnTab_OnClick(2);
                        CallBackUpdateEmailCount();
                        break;
                    }
                case "POST_EMAIL_READ_ALL":
                    {
                        Waiting.Stop();
                        BtnTab_OnClick(2);
                        CallBackUpdateEmailCount();
                        break;
                    }
            }
        }

        /// <summary>
        /// Switches tab and requests its list from the server, showing the waiting indicator until
        /// ResponseReceived stops it. Index 1 takes the news branch and any other value the inbox
        /// branch, while panel visibility tests exactly 1 and 2, so 3 would hide both list panels
        /// but still request emails. It also closes any open detail view and the back and goto
        /// buttons.
        /// </summary>
        public void BtnTab_OnClick(int index)
        {
            Waiting.Start();
            selectedTabIndex = index;

            PanelThongBaoHolder.SetActive(index == 1);
            PanelInboxHolder.SetActive(index == 2);
            btnGoto.gameObject.SetActive(false);

            // The active tab gets the violet sprite and the other the grey one; both sprites are
            // loaded from Resources on each call.
            btnTabThongBao.GetComponentInChildren<Image>().sprite = index == 1 ? Resources.Load<Sprite>("Sprites/Button/btn_violette") : Resources.Load<Sprite>("Sprites/Button/btn_grey");
            btnTabInbox.GetComponentInChildren<Image>().sprite = index == 2 ? Resources.Load<Sprite>("Sprites/Button/btn_violette") : Resources.Load<Sprite>("Sprites/Button/btn_grey");

            if (index == 1)
            {
                ISFSObject pms = SFSObject.NewInstance();
                pms.PutInt("newsType", 0);
                btnDeleteAllEmail.gameObject.SetActive(false);
                btnReadAllEmail.gameObject.SetActive(false);
                ConnectionManager.SendRequest("GET_THONG_BAO", pms);
            }
            else
            {
                ISFSObject pms = SFSObject.NewInstance();
                // Every email operation is sent as GET_EMAIL_LIST; the emailAction value (list,
                // read, delete, deleteAll, readAll) tells them apart.
                pms.PutUtfString("emailAction", "list");
                pms.PutInt("emailListType", 1);
                btnDeleteAllEmail.gameObject.SetActive(true);
                btnReadAllEmail.gameObject.SetActive(true);
                ConnectionManager.SendRequest("GET_EMAIL_LIST", pms);
            }

            btnBack.gameObject.SetActive(false);
            PanelInboxDetailHolder.SetActive(false);
            PanelThongBaoDetailHolder.SetActive(false);
            txtTitle.text = (selectedTabIndex == 1) ? "THÔNG TIN" : "HỘP THƯ";
        }

        /// <summary>
        /// Rebuilds the inbox by clearing lstInbox, destroying existing rows, then reading eight
        /// parallel arrays with one shared index. Each array must be at least as long as the titles
        /// array or indexing throws; an empty titles array leaves an empty inbox.
        /// </summary>
        public void BindEmails(ISFSObject pms)
        {
            lstInbox.Clear();
            foreach (Transform obj in RecInboxContent.transform)
            {
                // Destroy is deferred to the end of the frame, so the old rows disappear after the
                // new ones are added.
                Destroy(obj.gameObject);
            }

            var emailTitles = pms.GetUtfStringArray(GameConfig.SFS_PARAM_EMAIL_TITLE);
            var emailContents = pms.GetUtfStringArray(GameConfig.SFS_PARAM_EMAIL_CONTENT);
            var emailFromUsers = pms.GetUtfStringArray(GameConfig.SFS_PARAM_EMAIL_FROM_USER);

            var emailFromUserIDs = pms.GetIntArray(GameConfig.SFS_PARAM_EMAIL_FROM_USER_ID);
            var emailCreatedTimes = pms.GetUtfStringArray(GameConfig.SFS_PARAM_EMAIL_CREATED_TIME);
            var emailRelateIDs = pms.GetUtfStringArray(GameConfig.SFS_PARAM_EMAIL_RELATE_ID);
            var emailIDs = pms.GetIntArray(GameConfig.SFS_PARAM_EMAIL_ID);
            var emailStatus = pms.GetIntArray(GameConfig.SFS_PARAM_EMAIL_STATUS);

            for (int i = 0; i < emailTitles.Length; i++)
            {
                // gItem is declared inside the loop, so each listener captures its own item rather
                // than the last one.
                EmailItem gItem = new EmailItem();
                gItem.id = emailIDs[i];
                gItem.relate_id = emailRelateIDs[i];
                gItem.ngaygui = emailCreatedTimes[i];
                gItem.nguoigui = emailFromUsers[i];
                gItem.title = emailTitles[i];
                gItem.des = emailContents[i];
                gItem.status = emailStatus[i];
                gItem.toUserID = emailFromUserIDs[i];

                gItem.showDetail = new Button.ButtonClickedEvent();
                gItem.showDetail.AddListener(() =>
                {
                    ShowEmailDetail(gItem.nguoigui, gItem.title, gItem.des, gItem.relate_id, gItem.id, gItem.toUserID, gItem.ngaygui);
                });

                gItem.deleteEmail = new Button.ButtonClickedEvent();
                gItem.deleteEmail.AddListener(() =>
                {
                    ConfirmDeleteEmail(gItem.id);
                });

                lstInbox.Add(gItem);
            }

            foreach (EmailItem item in lstInbox)
            {
                var g = Instantiate(btnInboxEntity);
                EmailEntity emailEntity = g.GetComponent<EmailEntity>();
                emailEntity.txtTitle.text = item.title;

                emailEntity.description = item.des;
                emailEntity.txtNguoiGui.text = item.nguoigui;
                emailEntity.txtNgayGui.text = item.ngaygui;
                // Relies on the prefab's child order: the first Button opens the detail and the
                // second deletes.
                emailEntity.button = g.GetComponentsInChildren<Button>()[0];
                emailEntity.button.onClick = item.showDetail;

                emailEntity.btnDel = g.GetComponentsInChildren<Button>()[1];
                emailEntity.btnDel.onClick = item.deleteEmail;

                // Unread emails (status 0) are coloured colorNew in all three text fields.
                emailEntity.txtTitle.color = item.status == 0 ? colorNew : colorOld;
                emailEntity.txtNguoiGui.color = item.status == 0 ? colorNew : colorOld;
                emailEntity.txtNgayGui.color = item.status == 0 ? colorNew : colorOld;

                g.transform.SetParent(RecInboxContent);
                // Scale and local z are reset after reparenting because SetParent with one
                // argument keeps the world position, rotation and scale.
                g.transform.localScale = new Vector3(1f, 1f, 0);

                Vector3 t = g.transform.localPosition;
                t.z = 0;

                g.transform.localPosition = t;
            }
        }

        /// <summary>
        /// Opens the detail view and at once sends a read request for this email; the bulk buttons
        /// stay hidden until backToList reloads the inbox.
        /// </summary>
        public void ShowEmailDetail(string nguoigui, string title, string description, string relateID, int emailID, int replyToUID, string ngayGui)
        {
            PanelInboxHolder.SetActive(false);
            PanelInboxDetailHolder.SetActive(true);
            btnBack.gameObject.SetActive(true);

            emailNguoiGui.text = "Người gửi : " + nguoigui;
            emailNoiDung.text = description;
            emailTieuDe.text = title;
            // Stored so ConfirmDeleteEmailDetail deletes the email being viewed.
            emailIDSelected = emailID;
            emailCreatedTime.text = ngayGui;

            btnDeleteAllEmail.gameObject.SetActive(false);
            btnReadAllEmail.gameObject.SetActive(false);

            ISFSObject pmsRead = SFSObject.NewInstance();
            pmsRead.PutInt("id", emailIDSelected);
            pmsRead.PutUtfString("emailAction", "read");
            ConnectionManager.SendRequest("GET_EMAIL_LIST", pmsRead);

        }

        public void ConfirmDeleteEmail(int emailID)
        {
            // Stored before the modal opens because deleteOK_Click reads the field, not a
            // parameter.
            emailIDSelected = emailID;
            modalPanel.Show("Bạn muốn xóa email này?", "XÓA EMAIL", false, "Xóa", "Hủy", deleteOK_Click, deleteCancel_Click);
        }

        public void ConfirmDeleteEmailDetail()
        {
            modalPanel.Show("Bạn muốn xóa email này?", "XÓA EMAIL", false, "Xóa", "Hủy", deleteOK_Click, deleteCancel_Click);
        }

        public void ConfirmDeleteAllEmail()
        {
            modalPanel.Show("Bạn muốn xóa toàn bộ email?", "XÓA EMAIL", false, "Xóa", "Hủy", deleteAllEmailOK_Click, deleteCancel_Click);
        }

        /// <summary>
        /// Deletes emailIDSelected; ResponseReceived reloads the inbox on POST_EMAIL_DELETE.
        /// </summary>
        public void deleteOK_Click()
        {
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutInt("id", emailIDSelected);
            pms.PutUtfString("emailAction", "delete");
            ConnectionManager.SendRequest("GET_EMAIL_LIST", pms);
        }

        public void deleteAllEmailOK_Click()
        {
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("emailAction", "deleteAll");
            ConnectionManager.SendRequest("GET_EMAIL_LIST", pms);
        }

        public void MarkAllEmailReadClick()
        {
            Commons.WriteLog("MarkAllEmailReadClick");
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("emailAction", "readAll");
            ConnectionManager.SendRequest("GET_EMAIL_LIST", pms);
        }

        /// <summary>
        /// Cancel leaves the panel and emailIDSelected unchanged.
        /// </summary>
        public void deleteCancel_Click()
        {

        }

        /// <summary>
        /// Rebuilds the news list the same way as BindEmails, from three parallel arrays;
        /// descriptions and urls must be at least as long as titles.
        /// </summary>
        public void BindThongBao(ISFSObject pms)
        {
            lstThongBao.Clear();
            foreach (Transform obj in RecThongBaoContent.transform)
            {
                Destroy(obj.gameObject);
            }

            var titles = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_NEW_TITLE);
            var descriptions = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_NEW_DES);
            var urls = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_NEW_URL);
            for (int i = 0; i < titles.Length; i++)
            {
                NewsItem gItem = new NewsItem();
                gItem.title = titles[i];
                gItem.des = descriptions[i];
                gItem.url = urls[i];

                gItem.showNewDetail = new Button.ButtonClickedEvent();
                gItem.showNewDetail.AddListener(() =>
                {
                    ShowNewDetail(gItem.title, gItem.des, gItem.url);
                });

                lstThongBao.Add(gItem);
            }

            foreach (NewsItem item in lstThongBao)
            {
                var g = Instantiate(btnThongBaoEntity);
                NewsEntity newsEntity = g.GetComponent<NewsEntity>();
                newsEntity.txtTitle.text = item.title;

                newsEntity.description = item.des;
                // Unlike email rows, the Button sits on the row root and there is no delete
                // button.
                newsEntity.button = g.GetComponent<Button>();
                newsEntity.button.onClick = item.showNewDetail;

                g.transform.SetParent(RecThongBaoContent);
                g.transform.localScale = new Vector3(1f, 1f, 0);
            }
        }

        /// <summary>
        /// The goto button appears only when the item has a non-empty URL; gotoUrl keeps it for
        /// btnThongBaoGoto.
        /// </summary>
        public void ShowNewDetail(string title, string description, string url)
        {
            btnBack.gameObject.SetActive(true);
            thongBaoTieuDe.text = title;
            thongBaoNoiDung.text = description;
            gotoUrl = url;
            PanelThongBaoHolder.SetActive(false);
            PanelThongBaoDetailHolder.SetActive(true);
            btnGoto.gameObject.SetActive(!string.IsNullOrEmpty(url));
        }

        /// <summary>
        /// Returns from a detail view. On the inbox tab it reloads the list, which re-shows the
        /// bulk buttons and recolours emails just read; on the news tab the existing rows are
        /// reused without a request.
        /// </summary>
        public void backToList()
        {
            btnDeleteAllEmail.gameObject.SetActive(false);
            btnReadAllEmail.gameObject.SetActive(false);

            btnBack.gameObject.SetActive(false);
            PanelInboxDetailHolder.SetActive(false);
            PanelThongBaoDetailHolder.SetActive(false);
            PanelThongBaoHolder.SetActive(selectedTabIndex == 1);
            PanelInboxHolder.SetActive(selectedTabIndex == 2);

            if (selectedTabIndex == 2)
                BtnTab_OnClick(2);
        }

        public void btnThongBaoGoto()
        {
            if (!string.IsNullOrEmpty(gotoUrl))
                Application.OpenURL(gotoUrl);
        }

        /// <summary>
        /// Hides the panel when a click lands outside the content rect three children below
        /// PanelHolder. Corners 0 and 2 are bottom-left and top-right, so with corners (-2,-3) and
        /// (2,3) a click at (2.5,0) has x &gt; 2 and the panel hides.
        /// </summary>
        public void Close_OnClick()
        {
            var rTransform = PanelHolder.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>();
            // With an overlay canvas, screen pixels serve as world coordinates; otherwise the
            // click is converted through the main camera.
            var mousePoisition = isCanvasOverlay ? (Vector2)Input.mousePosition : (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

            Vector3[] v = new Vector3[4];
            rTransform.GetWorldCorners(v);

            if (mousePoisition.x < v[0].x || mousePoisition.x > v[2].x || mousePoisition.y < v[0].y || mousePoisition.y > v[2].y)
            {
                StartCoroutine(Hide());
            }
        }

        public void Hide_OnClick()
        {
            StartCoroutine(Hide());
        }

        /// <summary>
        /// Opens on the inbox tab when countEmailUnread is above 0, otherwise on the news tab. The
        /// content starts at scale zero and grows to one over 0.3 seconds, and SetAsLastSibling
        /// draws it above its siblings.
        /// </summary>
        public void Show(int countEmailUnread)
        {
            modalPanel = ModalPanel.Instance();
            PanelHolder.SetActive(true);
            lstInbox.Clear();
            lstThongBao.Clear();
            txtTitle.text = (selectedTabIndex == 1) ? "THÔNG TIN" : "HỘP THƯ";
            var panelContent = PanelHolder.transform.GetChild(0).gameObject;
            panelContent.transform.localScale = Vector3.zero;
            this.transform.SetAsLastSibling();
            StartCoroutine(Commons.MoveObjectToPos(panelContent, panelContent.transform.position, Vector3.one, 0.3f, true, false));

            if (countEmailUnread > 0)
                BtnTab_OnClick(2);
            else
                BtnTab_OnClick(1);
        }
        /// <summary>
        /// Shrinks the content over 0.3 seconds and waits 0.4 so the animation ends before
        /// PanelHolder is deactivated.
        /// </summary>
        public IEnumerator Hide()
        {
            var panelContent = PanelHolder.transform.GetChild(0).gameObject;
            panelContent.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(panelContent.gameObject, panelContent.transform.position, Vector3.zero, 0.3f, true, false));
            yield return new WaitForSeconds(0.4f);
            PanelHolder.SetActive(false);
        }

        /// <summary>
        /// Invokes updateEmailCount only when a listener is set.
        /// </summary>
        public void CallBackUpdateEmailCount()
        {
            if (updateEmailCount != null)
                updateEmailCount();
        }
    }
}
