/*
 * A Unity panel that asks the SmartFox server for a list of game types, builds one tab button per
 * type, and shows the text the server returns for the chosen tab. Awake registers OnResponse for
 * extension responses, and FixedUpdate pumps the connection's events so that handler runs. Show
 * requests the game types when none are bound. The game-type reply rebuilds the tabs and requests
 * the config for the current zone, and the config reply fills txtLuatChoi. Clicking a tab moves
 * the highlight to it and requests that zone's config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Scripts.Network;

namespace Casino.Game
{
    public class CasinoLuatChoi : MonoBehaviour
    {
        /// <summary>
        /// Stays null when the connection was not initialized, which FixedUpdate checks before
        /// pumping events.
        /// </summary>
        SmartFox sfs;
        /// <summary>
        /// Zone id of the highlighted tab: the last joined zone if listed, else the first id, else
        /// a fixed fallback name.
        /// </summary>
        public string currentZoneName = string.Empty;

        MenuDialog menuDialog;

        public GameObject PanelHolder;

        public RectTransform transformBtnGameType;
        public GameObject btnGameTypeEntity;
        public int selectedIndex;
        public List<Button> lstButtonGameTypes;
        public List<XepHangGameTypeItem> lstGameTypes;

        public Text txtLuatChoi;

        /// <summary>
        /// Set once a game-type reply has been bound, so Show can skip refetching when buttons
        /// already exist.
        /// </summary>
        public bool isGetGameType;

        /// <summary>
        /// Decides whether ClosePanelTrigger compares the raw mouse position or converts it through
        /// the main camera first.
        /// </summary>
        public bool isCanvasOverlay;

        public ScrollRect scroll;

       
        void Awake()
        {
            // Without an initialized connection the scene returns to login and no response
            // listener is added.
            if (ConnectionManager.IsInitialized)
                sfs = ConnectionManager.Connection;
            else
            {
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
                return;
            }

            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
        }
        // Use this for initialization
        void Start()
        {
        }

        void FixedUpdate()
        {
            // Dispatches queued SmartFox events each physics step, which is where OnResponse gets
            // called.
            if (sfs != null)
                sfs.ProcessEvents();
        }

        #region SFS EVENTS
        private void OnResponse(BaseEvent evt)
        {
            string cmd = evt.Params["cmd"] as string;
            ISFSObject pms = evt.Params["params"] as SFSObject;

            // A game-type reply whose status is false falls through both branches and is ignored.
            if (cmd == GameConfig.SFS_CMD_GET_GAME_TYPE_DATA && pms.GetBool("status"))
            {
                Waiting.Stop();
                BindGameTypes(pms);
            }
            else if (cmd == "GET_CONFIG")
            {
                Waiting.Stop();
                BindConfig(pms);
            }
        }
        private void OnConnectionLost(BaseEvent evt)
        {
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);

        }
        #endregion

        #region Binding
        public void BindGameTypes(ISFSObject pms)
        {
            isGetGameType = true;
            lstGameTypes.Clear();
            lstButtonGameTypes.Clear();
            // Destroy takes effect at the end of the frame, so the z-reset loop below still visits
            // the old buttons as well.
            foreach (Transform child in transformBtnGameType.transform)
            {
                Destroy(child.gameObject);
            }
            string[] game_names = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_NAME);
            string[] game_ids = pms.GetUtfStringArray(GameConfig.SFS_PARAM_GAME_LIST_GAME_TYPE_ID);

            // Searches for the last joined zone among the ids; if it appears more than once, the
            // last match wins.
            int start_index = -1;
            for (int i = 0; i < game_names.Length; i++)
            {
                if (GameUserData.GetLastJoinZone() == game_ids[i])
                {
                    currentZoneName = GameUserData.GetLastJoinZone();
                    start_index = i;
                }
            }
            if (start_index < 0)
            {
                start_index = 0;
                if (game_ids.Length > 0)
                {
                    currentZoneName = game_ids[start_index];
                }
                else
                {
                    currentZoneName = "Casino_BaCay";
                }
            }

            // Rotates the list so the starting zone comes first. With 4 names and start_index 2, i
            // runs 2..5, game_index is 2,3,0,1, and item indexes are 0..3.
            for (int i = start_index; i < game_names.Length + start_index; i++)
            {
                int game_index = (i < game_names.Length) ? i : i - game_names.Length;
                XepHangGameTypeItem eventItem = new XepHangGameTypeItem();
                eventItem.index = i - start_index;
                eventItem.name = game_names[game_index].ToUpper();
                eventItem.zone_name = game_ids[game_index];

                eventItem.loadLeaderBoard = new Button.ButtonClickedEvent();
                // eventItem is declared inside the loop, so each lambda captures its own item's
                // index and zone.
                eventItem.loadLeaderBoard.AddListener(() =>
                {
                   
                    ChangeTab_Click(eventItem.index, eventItem.zone_name);
                });

                lstGameTypes.Add(eventItem);
            }
            //bind leaderboard type
            foreach (XepHangGameTypeItem i in lstGameTypes)
            {
                GameObject obj = GameObject.Instantiate(btnGameTypeEntity) as GameObject;

                Button btn = obj.GetComponent<Button>();
                btn.GetComponentInChildren<Text>().text = i.name;

                // The second Image in the button's hierarchy acts as the highlight; its alpha is 1
                // only for the current zone.
                Color alpha = btn.GetComponentsInChildren<Image>()[1].color;
                alpha.a = (currentZoneName == i.zone_name) ? 1 : 0;
                btn.GetComponentsInChildren<Image>()[1].color = alpha;

                // Replacing onClick with the item's event drops any listeners set on the prefab.
                btn.onClick = i.loadLeaderBoard;

                obj.transform.SetParent(transformBtnGameType);
                obj.transform.localScale = new Vector3(1, 1, 0);
             
                lstButtonGameTypes.Add(btn);
            }

            if (transformBtnGameType != null)
            {
                foreach (Transform transform in transformBtnGameType.transform)
                {
                    // Forces each child's local z to 1 while keeping x and y.
                    Vector3 oldPos = transform.localPosition;
                    oldPos = new Vector3(oldPos.x, oldPos.y, 1);
                    transform.localPosition = oldPos;
                }
            }

            // Fetches the text for the selected zone as soon as the tabs are built.
            GetConfig(currentZoneName);
        }
        #endregion

        #region Binding
        public void BindConfig(ISFSObject pms)
        {
            string[] config_keys = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_CONFIG_KEY);
            string[] config_values = pms.GetUtfStringArray(GameConfig.SFS_PARAM_LIST_CONFIG_VALUE);
            // Only the first key/value pair is used, and its text is shown only when the key
            // matches a bound zone id; otherwise the text stays as it was.
            if (config_values.Length > 0 && config_keys.Length > 0)
            {
                bool isFound = false;
                for (int i = 0; i <lstGameTypes.Count; i++)
                {
                    if (config_keys[0] == lstGameTypes[i].zone_name)
                    {
                        isFound = true;
                    }
                }
                if (isFound)
                {
                    txtLuatChoi.text = config_values[0];
                }
            }
        }
        #endregion

        #region GetRequest
        public void GetGameTypes()
        {
            SFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("token", GameUserData.GetUserToken());

            // The reply arrives later through OnResponse, which calls BindGameTypes.
            ConnectionManager.SendRequest(GameConfig.SFS_CMD_GET_GAME_TYPE_DATA, pms);
        }
        #endregion

        #region UI Event CallBack



        /// <summary>
        /// index is the tab's position after rotation, which equals its slot in lstButtonGameTypes
        /// because buttons are added in the same order.
        /// </summary>
        public void ChangeTab_Click(int index, string zoneName)
        {
            currentZoneName = zoneName;
            Color transparent = new Color(1, 1, 1, 0);
            Color opaque = new Color(1, 1, 1, 1);
            for (int i = 0; i < lstButtonGameTypes.Count; i++)
            {
                lstButtonGameTypes[i].GetComponentsInChildren<Image>()[1].color = (index != i) ? transparent : opaque;
            }
            GetConfig(zoneName);
        }
        public void GetConfig(string zoneName)
        {
            // Waiting is stopped by OnResponse when the GET_CONFIG reply arrives.
            Waiting.Start();
            SFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("configKey", zoneName);

            ConnectionManager.SendRequest("GET_CONFIG", pms);
        }

        #endregion


        #region  PANEL FUNCTION
        public void Show()
        {
            // Game types are fetched when no buttons exist, or when buttons exist but no reply has
            // been bound yet.
            if(transformBtnGameType.transform.childCount == 0)
            {
                GetGameTypes();
            }
            else
            {
                if(!isGetGameType)
                {
                    GetGameTypes();
                }
            }
            GameObject panelContent = PanelHolder.transform.GetChild(0).gameObject;
            // The content starts at zero scale and grows to full scale over 0.3 seconds;
            // SetAsLastSibling draws this panel above its siblings.
            panelContent.transform.localScale = Vector3.zero;
            transform.SetAsLastSibling();

            StartCoroutine(Commons.MoveObjectToPos(panelContent, panelContent.transform.position, Vector3.one, 0.3f, true, false, 0));
        }

        public void ClosePanelTrigger()
        {
            // The rectangle used as the panel's bounds sits three levels below PanelHolder.
            RectTransform panelContentRec = PanelHolder.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>();

            Vector2 mousePos = (!isCanvasOverlay) ? Camera.main.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;

            Vector3[] v = new Vector3[4];

            panelContentRec.GetWorldCorners(v);

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so v[0] and
            // v[2] give the min and max; any point outside that box hides the panel.
            if (mousePos.x < v[0].x || mousePos.x > v[2].x || mousePos.y < v[0].y || mousePos.y > v[2].y)
            {
                StartCoroutine(Hide());
            }
        }

        public void Close_OnClick()
        {
            StartCoroutine(Hide());
        }

        /// <summary>
        /// Shrinks the content from full scale to zero over 0.3 seconds, then waits 0.4 seconds so
        /// a caller yielding on Hide resumes after the animation.
        /// </summary>
        public IEnumerator Hide()
        {
            GameObject _panelContent = PanelHolder.transform.GetChild(0).gameObject;
            _panelContent.transform.localScale = Vector3.one;

            StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject, _panelContent.transform.position, Vector3.zero, 0.3f, true, false, 0));

            yield return new WaitForSeconds(0.4f);
        }
        #endregion
    }
}
