/*
 * Runs an admin screen for one game room's settings, talking to the server only through
 * "ROOM_TAIXIU_CONFIG" extension requests that each carry an "action" and the room code from
 * GameConfig.ROOM_PARTNER_ID. Awake hooks the shared SmartFox connection and requests the current
 * config. Every reply goes through OnResponse, which branches on the echoed action to refresh
 * fields, flip the state button or show a modal. Button handlers validate input, build requests
 * and open or close the two animated panels. The default* fields hold the last values the server
 * reported, and Cancel restores the inputs from them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using System.Collections.Generic;
using System;
using Sfs2X.Util;

namespace Casino.Game
{
    public class CasinoTaiXiuController : MonoBehaviour
    {
        /// <summary>
        /// Shared connection taken from ConnectionManager; stays null when no connection exists,
        /// which turns Update and FixedUpdate into no-ops.
        /// </summary>
        SmartFox sfs;
        private ModalPanel modalPanel;
        private DisplayManager displayManager;

        public InputField inputCashList, inputBetTime, inputResultTime, inputMessageIngame, inputJarUserID;
        public Text txtJarAmt, txtJarMessage;
        public Button btnGameState;
        /// <summary>
        /// Last values received from the server; the inputs are edited freely and only reset to
        /// these by BtnCancel_Click or a new LoadRoomConfig reply.
        /// </summary>
        public int defaultBetTime, defaultResultTime, defaultGameState;
        public double defaultJarAmt;
        /// <summary>
        /// Set after a JarInfo request so its reply opens the delivery panel; cleared once any
        /// JarInfo reply is handled.
        /// </summary>
        public bool isClickJarDelivery;
        public GameObject panelMessageIngame, panelTraoHu;
        public List<double> lstMoneyCash;

        public string defaultCashBetList = string.Empty;

        public GoogleAnalyticsV4 googleAnalytics;

        void Awake()
        {
            // Without an initialized connection the scene switches to login and returns early, so
            // modalPanel and displayManager stay unassigned.
            if (Scripts.Network.ConnectionManager.IsInitialized)
            {
                sfs = Scripts.Network.ConnectionManager.Connection;
                sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
                sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
                sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
                // Sent after the listeners are attached so the LoadRoomConfig reply has a handler
                // when ProcessEvents dispatches it.
                LoadRoomConfig();
            }
            else
            {
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
                return;
            }
            modalPanel = ModalPanel.Instance();
            modalPanel.Opacity = 0.9f;
            modalPanel.Style = ModelStyle.DEFAULT;
            displayManager = DisplayManager.Instance();
        }

        void Start()
        {
        }

        void Update()
        {
            if (sfs != null)
            {
                // Queued SmartFox events, and so every handler here, run only inside
                // ProcessEvents, which keeps them on Unity's main thread.
                sfs.ProcessEvents();
            }
        }

        void FixedUpdate()
        {
            if (sfs != null)
            {
                sfs.ProcessEvents();
            }
        }

        private void OnResponse(BaseEvent evt)
        {
            // Clears the wait indicator on any extension reply, including ones for other commands
            // that are then ignored.
            Waiting.Stop();
            string cmd = evt.Params["cmd"] as string;
            ISFSObject recivedObj = evt.Params["params"] as SFSObject;
            if (cmd == "ROOM_TAIXIU_CONFIG")
            {
                // A false status skips all action branches and shows the server's message instead.
                bool status = recivedObj.GetBool("status");
                if (status)
                {
                    string action = recivedObj.GetUtfString("action");
                    if (action == "LoadRoomConfig")
                    {
                        defaultCashBetList = recivedObj.GetUtfString("cash");
                        defaultBetTime = recivedObj.GetInt("betTime");
                        defaultResultTime = recivedObj.GetInt("resultTime");
                        defaultGameState = recivedObj.GetInt("state");
                        inputCashList.text = defaultCashBetList;
                        inputBetTime.text = defaultBetTime.ToString();
                        inputResultTime.text = defaultResultTime.ToString();
                        btnGameState.GetComponentInChildren<Text>().text = defaultGameState == 0 ? "Bắt đầu" : "Tạm dừng";
                    }
                    else if (action == "ChangeState")
                    {
                        // Flips the local state rather than reading one from the reply, so the
                        // label stays in step only if each successful ChangeState reply matches
                        // one click.
                        defaultGameState = defaultGameState != 0 ? 0 : 1;
                        btnGameState.GetComponentInChildren<Text>().text = defaultGameState == 0 ? "Bắt đầu" : "Tạm dừng";
                    }
                    else if (action == "UpdateConfig" || action == "UpdateState")
                    {
                        modalPanel.Show("Cập nhật thành công");
                    }
                    else if (action == "JarDelivery")
                    {
                        modalPanel.Show("Trao thưởng thành công");
                    }
                    else if (action == "JarInfo")
                    {
                        defaultJarAmt = recivedObj.GetDouble("jarAmt");
                        txtJarAmt.text = Commons.GetFriendlyNumber(defaultJarAmt);
                        // A JarInfo reply that arrives without a preceding click only updates the
                        // amount text.
                        if(isClickJarDelivery)
                        {
                            txtJarMessage.text = "Bạn sẽ trao " + Commons.GetFriendlyNumber(defaultJarAmt) + " cho user ?";
                            ShowTraoHu();
                        }
                        isClickJarDelivery = false;
                    }
                }
                else
                {
                    modalPanel.Show(recivedObj.GetUtfString("message"));
                }
            }
        }
        private void OnRoomVariablesUpdate(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            // A room without a "roomname" variable yields an empty name and is ignored.
            string roomName = room.ContainsVariable("roomname") ? room.GetVariable("roomname").GetStringValue() : string.Empty;
            if (roomName == GameConfig.ROOM_PARTNER_ID)
            {
                // A missing "jarAmt" shows as 0; defaultJarAmt is not changed here, so the
                // confirmation text still uses the last JarInfo value.
                double jarAmt = room.ContainsVariable("jarAmt") ? room.GetVariable("jarAmt").GetDoubleValue() : 0.0f;
                txtJarAmt.text = Commons.GetFriendlyNumber(jarAmt);
            }
        }
        private void OnConnectionLost(BaseEvent evt)
        {
            // Returns to login only when the client no longer holds a user; otherwise the screen
            // stays as it is.
            if (sfs.MySelf == null)
                AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        public void BtnThongBao_OnClick()
        {
            panelMessageIngame.SetActive(true);
            GameObject panelContent = panelMessageIngame.transform.GetChild(0).gameObject;
            // Scale is reset to zero before the 0.3 second animation starts, so the panel opens
            // from nothing each time.
            panelContent.transform.localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(panelContent, panelContent.transform.position, Vector3.one, 0.3f));
        }
        public void ThongBao_Close()
        {
            StartCoroutine(Hide());
        }
        public IEnumerator Hide()
        {
            GameObject _panelContent = panelMessageIngame.transform.GetChild(0).gameObject;
            _panelContent.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject, _panelContent.transform.position, Vector3.zero, 0.3f));
            // Waits 0.4 seconds, a little longer than the 0.3 second animation, before
            // deactivating the panel so the animation can finish.
            yield return new WaitForSeconds(0.4f);
            panelMessageIngame.SetActive(false);
        }
        public void SendMessageIngame()
        {
            ISFSObject oRequest = new SFSObject();
            oRequest.PutUtfString("action", "MessageIngame");
            oRequest.PutUtfString("roomCode", GameConfig.ROOM_PARTNER_ID);
            oRequest.PutUtfString("message", inputMessageIngame.text);
            // The text is sent unchecked, and the panel closes without waiting for the reply; only
            // a failed reply shows anything.
            Scripts.Network.ConnectionManager.SendRequest("ROOM_TAIXIU_CONFIG", oRequest);
            ThongBao_Close();
        }
        public void BtnTraoHu_OnClick()
        {
            ISFSObject oRequest = new SFSObject();
            oRequest.PutUtfString("action", "JarInfo");
            oRequest.PutUtfString("roomCode", GameConfig.ROOM_PARTNER_ID);
            Scripts.Network.ConnectionManager.SendRequest("ROOM_TAIXIU_CONFIG", oRequest);
            // The flag is set after sending, which still precedes the reply because replies are
            // handled only later in Update.
            isClickJarDelivery = true;
        }
        public void ShowTraoHu()
        {
            panelTraoHu.SetActive(true);
            GameObject panelContent = panelTraoHu.transform.GetChild(0).gameObject;
            panelContent.transform.localScale = Vector3.zero;
            StartCoroutine(Commons.MoveObjectToPos(panelContent, panelContent.transform.position, Vector3.one, 0.3f));
        }
        public void BtnTraoHu_Close()
        {
            StartCoroutine(HideTraoHu());
        }
        public IEnumerator HideTraoHu()
        {
            GameObject _panelContent = panelTraoHu.transform.GetChild(0).gameObject;
            _panelContent.transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(_panelContent.gameObject, _panelContent.transform.position, Vector3.zero, 0.3f));
            // Same timing as Hide: deactivation waits 0.4 seconds so the 0.3 second animation can
            // finish.
            yield return new WaitForSeconds(0.4f);
            panelTraoHu.SetActive(false);
        }
        public void SendTraoHu_Click()
        {
            // Only emptiness is checked; the ID is sent as the raw text, and the panel closes
            // before the server answers.
            if (string.IsNullOrEmpty(inputJarUserID.text))
            {
                modalPanel.Show("ID không được trống");
                return;
            }
            ISFSObject oRequest = new SFSObject();
            oRequest.PutUtfString("action", "JarDelivery");
            oRequest.PutUtfString("roomCode", GameConfig.ROOM_PARTNER_ID);
            oRequest.PutUtfString("toUserId", inputJarUserID.text);
            Scripts.Network.ConnectionManager.SendRequest("ROOM_TAIXIU_CONFIG", oRequest);
            BtnTraoHu_Close();
        }
        public void LoadRoomConfig()
        {
            ISFSObject oRequest = new SFSObject();
            oRequest.PutUtfString("action", "LoadRoomConfig");
            oRequest.PutUtfString("roomCode", GameConfig.ROOM_PARTNER_ID);
            Scripts.Network.ConnectionManager.SendRequest("ROOM_TAIXIU_CONFIG", oRequest);
        }
        public void BtnGameState_Click()
        {
            ISFSObject oRequest = new SFSObject();
            oRequest.PutUtfString("action", "ChangeState");
            oRequest.PutUtfString("roomCode", GameConfig.ROOM_PARTNER_ID);
            // Requests the opposite of the known state, 1 when it is 0 and 0 for any other value;
            // the label changes only when the ChangeState reply arrives.
            oRequest.PutInt("state", defaultGameState != 0 ? 0 : 1);
            Scripts.Network.ConnectionManager.SendRequest("ROOM_TAIXIU_CONFIG", oRequest);
        }
        public void BtnSaveConfig_Click(int roomID)
        {
            var inputMoneyStringList = inputCashList.text;
            if (string.IsNullOrEmpty(inputCashList.text))
            {
                modalPanel.Show("Tiền cược không được trống");
                return;
            }
            // Each comma-separated item must parse as Int32. For example "1000,5000" passes, "
            // 5000" passes because default parsing allows surrounding spaces, and "1000,,5000" or
            // a trailing comma fails on the empty item.
            foreach (var item in inputMoneyStringList.Split(','))
            {
                int result;
                if (!Int32.TryParse(item, out result))
                {
                    modalPanel.Show("Tiền cược không đúng định dạng");
                    return;
                }
            }
            
            if (string.IsNullOrEmpty(inputBetTime.text))
            {
                modalPanel.Show("Thời gian cược không được trống");
                return;
            }
            else
            {
                int result;
                if (!Int32.TryParse(inputBetTime.text, out result))
                {
                    modalPanel.Show("Thời gian cược không đúng định dạng");
                    return;
                }
            }
            if (string.IsNullOrEmpty(inputResultTime.text))
            {
                modalPanel.Show("Thời gian hiện kết quả không được trống");
                return;
            }
            else
            {
                int result;
                if (!Int32.TryParse(inputResultTime.text, out result))
                {
                    modalPanel.Show("Thời gian hiện kết quả không đúng định dạng");
                    return;
                }
            }
            // The indicator stays up until OnResponse receives a reply and calls Waiting.Stop.
            Waiting.Start();
            ISFSObject oRequest = new SFSObject();
            oRequest.PutUtfString("action", "UpdateConfig");
            oRequest.PutUtfString("roomCode", GameConfig.ROOM_PARTNER_ID);
            // Cash is sent as the trimmed original string, not as the parsed numbers. The two
            // int.Parse calls cannot fail because the same text already passed TryParse.
            oRequest.PutUtfString("cash", inputCashList.text.Trim());
            // The default* fields are not updated after a successful UpdateConfig, so Cancel
            // afterwards restores the values loaded earlier.
            oRequest.PutInt("betTime", int.Parse(inputBetTime.text.Trim()));
            oRequest.PutInt("resultTime", int.Parse(inputResultTime.text.Trim()));
            Scripts.Network.ConnectionManager.SendRequest("ROOM_TAIXIU_CONFIG", oRequest);
        }
        public void BackLoginScreen_Click()
        {
            GameUserData.SetIsAutoLogin(false);
            Waiting.Start();
            // Listeners are removed before disconnecting so that OnConnectionLost and the other
            // handlers do not fire during the disconnect.
            sfs.RemoveAllEventListeners();
            sfs.Disconnect();
            Scripts.Network.ConnectionManager.Connection = sfs;
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }
        public void BtnCancel_Click()
        {
            // Restores every input and the state label from the last server values, discarding
            // unsaved edits.
            inputCashList.text = defaultCashBetList;
            inputBetTime.text = defaultBetTime.ToString();
            inputResultTime.text = defaultResultTime.ToString();
            btnGameState.GetComponentInChildren<Text>().text = defaultGameState == 0 ? "Bắt đầu" : "Tạm dừng";
        }
    }
}
