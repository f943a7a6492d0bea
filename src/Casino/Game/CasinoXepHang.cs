/*
 * Drives a leaderboard panel over a shared SmartFox connection. Awake takes the connection from
 * ConnectionManager and registers OnResponse, and FixedUpdate pumps the client's queued events so
 * responses arrive there. The tab, currency and rank-time handlers update three shared filter
 * fields (currentZoneName, currencyCode, currentRankTime) and then call GetLeaderBoard, which
 * sends all three to the server. OnResponse sends the replies to BindGameTypes, which rebuilds the
 * generated game-type tabs, or to BindLeaderBoard, which rebuilds the rows under
 * transformUserList. Show scales the panel in and then requests the default "daigia" board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Casino.Utility;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Casino.Game;

[Serializable]
public class GameGroupItem
{
    public string currency;
    public string groupID;
    public string groupName;
    public double cash;
    public Button.ButtonClickedEvent enterRoom;
}
namespace Casino.Game
{
    [Serializable]
    public class XepHangItem
    {
        public int no;
        public string name;
        public string avatar;

        public string vipname;
        public int win;
        public double star;
    }
    [Serializable]
    public class XepHangGameTypeItem
    {
        /// <summary>
        /// Tab index of a generated game type; it starts at 2 because index 1 belongs to btnDaiGia,
        /// and ChangeTab_Click matches generated button i against i + 2.
        /// </summary>
        public int index;
        public string name;
        public string zone_name;
        /// <summary>
        /// Assigned directly as the generated button's onClick in BindGameTypes.
        /// </summary>
        public Button.ButtonClickedEvent loadLeaderBoard;
    }
    [Serializable]
    public class XepHangUser
    {
        public string username;
        public string vipName;
        public int level;
        public double amt;
        public double star;
        public string avatar;
        /// <summary>
        /// 1-based position taken from the response order; BindLeaderBoard uses it to show the
        /// trophy only on row 1 and to alternate row shading by parity.
        /// </summary>
        public int stt;
    }
    public class CasinoXepHang : MonoBehaviour
    {
        /// <summary>
        /// Stays null when the connection was not initialized, which makes FixedUpdate skip event
        /// processing.
        /// </summary>
        private SmartFox sfs;
        private MenuDialog menuDialog;

        public Button btnDaiGia;
        public Button btnThanTai;
        public Button btnDanhVong;
        public Button btnCurrencyTien1;
        public Button btnCurrencyTien2;
        public Button btnRankTimeNgay;
        public Button btnRankTimeTuan;
        public GameObject PanelHolder;
        // content of table
        public RectTransform transformUserList;
        public RectTransform transformBtnGameType;
        public int selectedIndex = 0;

        /// <summary>
        /// Kept parallel to lstGameTypes, so button i carries tab index i + 2.
        /// </summary>
        public List<Button> lstButtonGameTypes;
        public List<XepHangGameTypeItem> lstGameTypes;
        public Color32 colorTabActive = new Color32(241, 230, 194, 255);
        public Color32 colorTabInactive = new Color32(161, 154, 135, 255);
        /// <summary>
        /// Sent as "type" by GetLeaderBoard; it is empty until a tab click or Show sets it.
        /// </summary>
        public string currentZoneName = string.Empty;
        public string currencyCode = "gold";
        public string currentRankTime = "ngay";

        public List<XepHangUser> lstUsers = new List<XepHangUser>();
        public Image imgBtnTuan;
        public Image imgBtnNgay;

        public GameObject leaderboardItem;
        public List<LeaderboardGameItem> lstLeaderboardItem;

        // Use this for initialization
        void Awake()
        {
            // Without an initialized connection the scene switches to Login and returns before any
            // listener is registered, leaving sfs null.
            if (Scripts.Network.ConnectionManager.IsInitialized)
            {
                sfs = Scripts.Network.ConnectionManager.Connection;
            }
            else
            {
                AutoFade.LoadLevel("Login");
                return;
            }
            // Register callback delegates
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
        }

        // Use this for initialization
        void Start()
        {

        }

        void FixedUpdate()
        {
            if (sfs != null)
            {
                // Events queued by the client are dispatched from here, so OnResponse runs inside
                // FixedUpdate.
                sfs.ProcessEvents();
            }
        }

        private void OnResponse(BaseEvent evt)
        {
            // Every extension response clears the waiting indicator, including commands this panel
            // does not handle.
            Waiting.Stop();
            string cmd = evt.Params["cmd"] as string;
            Commons.WriteLog("Received response with command: " + cmd);

            ISFSObject dt = evt.Params["params"] as SFSObject;

            // Game-type data is bound only when the server reports success; leaderboard data below
            // is bound without a status check.
            if (cmd == GameConfig.SFS_CMD_GET_GAME_TYPE_DATA && dt.GetBool("status"))
            {
                BindGameTypes(dt);
            }
            else if (cmd == GameConfig.SFS_CMD_GET_LEADER_BOARD)
            {
                BindLeaderBoard(dt);
            }
            else if (cmd == "USER_JOIN_ROOM")
            {
                bool status = dt.GetBool("status");
                if (status)
                {
                    // Listeners are dropped before the table scene loads so this panel stops
                    // handling responses, and the connection is handed back to ConnectionManager.
                    sfs.RemoveAllEventListeners();
                    Scripts.Network.ConnectionManager.Connection = sfs;
                    Util.LoadTableGame(sfs.CurrentZone);
                }
            }
        }
        void OnConnectionLost(BaseEvent evt)
        {
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }
        public void BindGameTypes(ISFSObject pms)
        {
            // A missing btnDaiGia reference ends the call before any tab is rebuilt; Unity also
            // reports destroyed objects as null here.
            if (btnDaiGia == null)
            {
                return;
            }
            // Old generated tabs are destroyed and both lists cleared, so a repeated response
            // replaces the tabs instead of adding duplicates.
            foreach (Button btn in lstButtonGameTypes)
            {
                Destroy(btn.gameObject);
            }
            lstButtonGameTypes.Clear();
            lstGameTypes.Clear();
            btnDaiGia.transform.SetParent(transformBtnGameType);
            btnDaiGia.transform.localScale = new Vector3(1f, 1f, 0f);

            btnThanTai.transform.SetParent(transformBtnGameType);
            btnThanTai.transform.localScale = new Vector3(1f, 1f, 0f);

            btnDanhVong.transform.SetParent(transformBtnGameType);
            btnDanhVong.transform.localScale = new Vector3(1f, 1f, 0f);

            string[] _name = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_NAME);
            string[] _zonename = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_ID);
            // Names and ids are parallel arrays indexed by the name count, so the id array must be
            // at least as long; two names yield tab indices 2 and 3.
            for (int i = 0; i < _name.Length; i++)
            {
                XepHangGameTypeItem gItem = new XepHangGameTypeItem();
                gItem.index = i + 2;
                gItem.name = _name[i];
                gItem.zone_name = _zonename[i];
                gItem.loadLeaderBoard = new Button.ButtonClickedEvent();
                // gItem is declared inside the loop, so each lambda captures its own item and a
                // click passes that tab's index and zone name.
                gItem.loadLeaderBoard.AddListener(() =>
                {
                    ChangeTab_Click(gItem.index, gItem.zone_name);
                });
                lstGameTypes.Add(gItem);
            }
            foreach (XepHangGameTypeItem item in lstGameTypes)
            {
                GameObject btnGroup = (GameObject)Instantiate(
                    Resources.Load<GameObject>("Prefaps/XepHang/btnGameType"));
                Button btn = btnGroup.GetComponent<Button>();
                btn.GetComponentInChildren<Text>().text = item.name.ToUpper();
                btn.onClick = item.loadLeaderBoard;
                btnGroup.transform.SetParent(transformBtnGameType);
                btnGroup.transform.localScale = new Vector3(1f, 1f, 0f);
                lstButtonGameTypes.Add(btn);
            }
        }

        /// <summary>
        /// Builds rows from parallel arrays indexed by the username count, so the total, win and
        /// avatar arrays must be at least that long; rank is the array position plus one.
        /// </summary>
        public void BindLeaderBoardInGame(ISFSObject pms)
        {
            // Load ing list leaderboard
            lstLeaderboardItem.Clear();

            // clear ld existed
            foreach (Transform child in transformUserList.transform)
            {
                // Destroy is deferred until the end of the frame, so removing children while
                // iterating the transform does not disturb the loop.
                GameObject.Destroy(child.gameObject);
            }
            string[] username = pms.GetUtfStringArray(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_USERNAME);
            int[] totalGame = pms.GetIntArray(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_TOTAL_GAME);
            int[] winGame = pms.GetIntArray(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_WIN_GAME);
            string[] avatarID = pms.GetUtfStringArray(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_AVATAR);

            for (int i = 0; i < username.Length; i++)
            {
                LeaderboardGameItem userItem = new LeaderboardGameItem();
                userItem.stt = i + 1;
                userItem.userName = username[i];
                userItem.totalGame = totalGame[i];
                userItem.winGame = winGame[i];
                userItem.userAvatar = avatarID[i];

                lstLeaderboardItem.Add(userItem);
            }
            foreach (LeaderboardGameItem item in lstLeaderboardItem)
            {
                GameObject itemEntity = GameObject.Instantiate<GameObject>(leaderboardItem);
                UserLeaderBoardGameEntity _entity = itemEntity.GetComponent<UserLeaderBoardGameEntity>();

                _entity.txtSTT.text = item.stt.ToString();
                _entity.txtUserName.text = item.userName;
                // Shows wins over games played, for example 3 wins of 10 games gives "3/10".
                _entity.txtTotalGame.text = item.winGame.ToString() + "/" +  item.totalGame.ToString();
                _entity.txtWinGame.text = "Thắng ";
                _entity.avatar.sprite = Resources.Load<Sprite>("Sprites/Avatar/avatar" + item.userAvatar);
                
                itemEntity.transform.SetParent(transformUserList);
                itemEntity.transform.localScale = new Vector3(1f, 1f, 0f);
            }
        }
        public void BindLeaderBoard(ISFSObject pars)
        {           
            // 1. Assign data
            lstUsers.Clear();
            // clear ld existed
            foreach (Transform child in transformUserList.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            // Each element of "leaderboardItems" becomes one row, and its position sets the rank,
            // so the server's order is the displayed order.
            ISFSArray itemsData = pars.GetSFSArray("leaderboardItems");
            for (int i = 0; i < itemsData.Size(); i++)
            {
                ISFSObject itempars = itemsData.GetSFSObject(i);
                XepHangUser user = new XepHangUser();                
                user.stt = i + 1;
                user.username = itempars.GetUtfString(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_USERNAME);
                user.vipName = itempars.GetUtfString(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_VIP_NAME);
                user.level = itempars.GetInt(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_LEVEL);
                user.amt = itempars.GetDouble(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_AMT);
                user.avatar = itempars.GetUtfString(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_AVATAR);
                user.star = itempars.GetDouble(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_STAR);
                lstUsers.Add(user);

            }
            // 2. Bind UI     
            string typeLd = pars.GetUtfString(GameConfig.SFS_RETURN_PARAM_LEADER_BOARD_TYPE);
            foreach (XepHangUser item in lstUsers)
            {
                GameObject userItemPrefap = (GameObject)Instantiate(
                    Resources.Load("Prefaps/XepHang/XepHangUserItem"));
                UserLeaderBoardEntity _entity = userItemPrefap.GetComponent<UserLeaderBoardEntity>();

                // Logci Top user
                _entity.imgTop1.gameObject.SetActive(false);
                // Trophy
                if (item.stt > 1)
                {
                    _entity.imgHuyChuong.gameObject.SetActive(false);
                }
                _entity.txtUserName.text = item.username;
                _entity.txtVipName.text = item.vipName;

                _entity.txtVipName.gameObject.SetActive(false);

                _entity.txtLevel.text = "Level: " + item.level.ToString();
                _entity.txtStt.text = item.stt.ToString();

                // Star
                for (int i = 0; i < 5; i++)
                {
                    // Each of five star slots is filled in full, partly or not at all; for star
                    // 3.4, slots 0 to 2 are full, slot 3 gets 0.4 because floor is 3 and ceiling
                    // is 4, and slot 4 is empty. For a whole number such as 3.0 the floor and
                    // ceiling are equal, so slot 3 stays empty, and values of 5 or more fill all
                    // five. starHolder needs at least five children, each with a child Image.
                    if (i + 1 <= item.star)
                    {
                        _entity.starHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else if (i == Math.Floor(item.star) && i + 1 == Math.Ceiling(item.star))
                    {
                        // fill amount
                        _entity.starHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = (float)(item.star - Math.Floor(item.star));
                    }
                    else
                    {
                        _entity.starHolder.transform.GetChild(i).GetChild(0).GetComponent<Image>().fillAmount = 0;
                    }
                }

                _entity.txtAmt.text = Commons.GetFriendlyNumber(item.amt);
                // The coin icon comes from the current currencyCode field, not from the response,
                // so it reflects the filter in effect when the reply is bound.
                _entity.imgCoin.sprite = ((this.currencyCode == "gold") ? Resources.Load<Sprite>("Sprites/Coins/tien1") : Resources.Load<Sprite>("Sprites/Coins/tien2"));

                // Amounts of zero or less hide the K holder.
                if (item.amt <= 0)
                {
                    _entity.cashHolder_K.SetActive(false);
                }
                _entity.avatar.sprite = Resources.Load<Sprite>("Sprites/Avatar/avatar" + item.avatar);

                // Types other than these three keep both the star and the cash columns.
                if (typeLd == "daigia")
                {
                    _entity.starHolder.gameObject.SetActive(false);
                }
                else if (typeLd == "topvip")
                {
                    _entity.starHolder.gameObject.SetActive(false);
                    _entity.cashHolder.gameObject.SetActive(false);
                }
                else if (typeLd == "topstar")
                {
                    _entity.cashHolder.gameObject.SetActive(false);
                }

                // Odd ranks get alpha 100 and even ranks alpha 1, which gives alternating row
                // shading.
                if (item.stt % 2 == 1)
                {
                    _entity.panel.GetComponentInChildren<Image>().color = new Color32(102, 102, 102, 100);
                }
                else
                {
                    _entity.panel.GetComponentInChildren<Image>().color = new Color32(102, 102, 102, 1);
                }
                userItemPrefap.transform.SetParent(transformUserList);
                userItemPrefap.transform.localScale = new Vector3(1f, 1f, 0f);

            }

        }

        /// <summary>
        /// Passes an empty zone, so index 1 turns into "daigia", any index above 1 requests a board
        /// with an empty type, and 0 or less only updates the highlight.
        /// </summary>
        public void ChangeTab(int index)
        {
            this.ChangeTab_Click(index, string.Empty);
        }
        public void ChangeTab_Click(int index, string zoneName)
        {

            this.currentZoneName = zoneName;
            // Only btnDaiGia among the fixed buttons changes sprite; btnThanTai and btnDanhVong
            // are left as they are.
            if (index == 1)
            {
                this.btnDaiGia.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/btn_violette");
            }
            else
            {
                this.btnDaiGia.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/btn_grey");
            }
            for (int i = 0; i < this.lstButtonGameTypes.Count; i++)
            {
                if (index == (i + 2))
                {
                    this.lstButtonGameTypes[i].GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/btn_violette");
                }
                else
                {
                    this.lstButtonGameTypes[i].GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/btn_grey");
                }
            }
            // Button Đại Gia
            if (index == 1)
            {
                this.currentZoneName = "daigia";
                this.GetLeaderBoard();
            }
            else if (index > 1)
            {
                this.GetLeaderBoard();
            }
        }
        /// <summary>
        /// Any index other than 1 or 2 keeps the previous currency but hides both currency buttons,
        /// and it still sends a request.
        /// </summary>
        public void ChangeCurrency(int index)
        {
            if (index == 1)
            {
                this.currencyCode = "gold";
            }
            else if (index == 2)
            {
                this.currencyCode = "silver";
            }
            btnCurrencyTien1.gameObject.SetActive(index == 1);
            btnCurrencyTien2.gameObject.SetActive(index == 2);

            this.GetLeaderBoard();
        }

        public void ChangeRankTime(int index)
        {
            if (index == 1)
            {
                this.currentRankTime = "ngay";
            }
            else if (index == 2)
            {
                this.currentRankTime = "tuan";
            }

            imgBtnNgay.gameObject.SetActive(index == 1);
            imgBtnTuan.gameObject.SetActive(index == 2);

            // The selected period's label turns white and the other turns blue.
            btnRankTimeNgay.GetComponentInChildren<Text>().color = (index == 1) ?
                new Color32(0xFF, 0xFF, 0xFF, 0xFF) : new Color32(0x30, 0x4D, 0x99, 0xFF);

            btnRankTimeTuan.GetComponentInChildren<Text>().color = (index == 2) ?
                new Color32(0xFF, 0xFF, 0xFF, 0xFF) : new Color32(0x30, 0x4D, 0x99, 0xFF);

            this.GetLeaderBoard();
        }

        public void GetLeaderBoard()
        {
            ISFSObject pars = new SFSObject();
            
            // All three filters are sent on every request; the reply comes back through OnResponse
            // to BindLeaderBoard.
            pars.PutUtfString("type", this.currentZoneName);
            pars.PutUtfString("currencyCode", this.currencyCode);
            pars.PutUtfString("time", currentRankTime);

            Scripts.Network.ConnectionManager.SendRequest(GameConfig.SFS_CMD_GET_LEADER_BOARD, pars);
        }

        #region Show - Hide nhung cai hoac dong khong xai
        public void Show()
        {
            StartCoroutine(ShowFinished());
        }
        public IEnumerator ShowFinished()
        {
            // The first child of PanelHolder starts at zero scale and SetAsLastSibling draws this
            // panel above its siblings before the scale-up animation runs.
            GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
            _panelContent.transform.localScale = Vector3.zero;
            transform.SetAsLastSibling();
            StartCoroutine(Casino.Utility.Commons.MoveObjectToPos(_panelContent, _panelContent.transform.position, Vector3.one, 0.3f));
            // The 0.4 second wait outlasts the 0.3 second animation, so the default board is
            // requested only after the panel is fully shown.
            yield return new WaitForSeconds(0.4f);

            this.currentZoneName = "daigia";
            this.GetLeaderBoard();

        }
        public void ClosePanelTrigger()
        {
            // Closes the panel only when the pointer is outside this area; GetWorldCorners gives
            // the bottom-left corner at index 0 and the top-right at index 2.
            RectTransform shareArea = PanelHolder.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
            Vector2 _mouserPos = Input.mousePosition;
            Vector3[] corners = new Vector3[4];
            shareArea.GetWorldCorners(corners);
            if (_mouserPos.x < corners[0].x || _mouserPos.x > corners[2].x
                    || _mouserPos.y < corners[0].y || _mouserPos.y > corners[2].y)
            {
                StartCoroutine(Hide());
            }
        }

        public void Close_OnClick()
        {
            StartCoroutine(Hide());
        }
        /// <summary>
        /// Only scales the panel content down to zero; nothing is deactivated, and nothing runs
        /// after the wait.
        /// </summary>
        public IEnumerator Hide()
        {
            GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
            _panelContent.transform.localScale = Vector3.one;

            StartCoroutine(Casino.Utility.Commons.MoveObjectToPos(_panelContent.gameObject, _panelContent.transform.position, Vector3.zero, 0.3f));
            yield return new WaitForSeconds(0.4f);
        }
        #endregion Show - Hide nhung cai hoac dong khong xai   
    }
}
