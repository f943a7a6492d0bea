/*
 * Drives a multi-room chat popup through SmartFox extension requests. Show subscribes to extension
 * responses, opens the popup and sends CHAT_ACTIVED. The hide coroutine sends CHAT_DEACTIVED and
 * unsubscribes. ResponseReceived routes CHAT_ROOM_STATE to LoadData, which rebuilds the room
 * buttons, and each button carries a ChatRoom component with the room's cached messages.
 * CHAT_SEND_MSG is routed to ReceiveMessage, which appends to that cache. selectedRoomId is the
 * shared state: ChangeRoom redraws the message list for it, and Send_OnClick posts to it.
 * Send_OnClick only reaches the server after Show has assigned sfs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using Scripts.Network;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Requests;

namespace Casino.ChatPopup
{
    public class ChatPopupManager : MonoBehaviour
    {
        /// <summary>
        /// Used to show a disabled room's message when that room's button is clicked.
        /// </summary>
        public Message msgBox;
        public GameObject chatPopupPanel;
        public GameObject mainRoomPanel;
        public GameObject listRoomPanel;

        public GameObject mainMessagePanel;
        public GameObject listMessagePanel;

        public InputField txtMessage;
        private SmartFox sfs;

        /// <summary>
        /// Id of the room whose messages are displayed. It carries over between LoadData calls and
        /// is replaced only by an active room, a click on an enabled room, or the first-room
        /// fallback.
        /// </summary>
        string selectedRoomId;

        void Awake()
        {
            Application.runInBackground = true;
        }

        void ResponseReceived(BaseEvent evt)
        {
            // Waiting.Stop() runs for every extension response received while subscribed, before
            // status or cmd are checked.
            Waiting.Stop();

            string cmd = (string)evt.Params["cmd"];
            ISFSObject pars = (SFSObject)evt.Params["params"];

            // Responses whose status is false are dropped without any UI change.
            if (!pars.GetBool("status"))
            {
                return;
            }

            // Commands other than these two are ignored.
            switch (cmd)
            {
                case "CHAT_ROOM_STATE":
                    LoadData(pars);
                    break;
                case "CHAT_SEND_MSG":
                    ReceiveMessage(pars);
                    break;
            }
        }

        void FixedUpdate()
        {
            if(sfs != null)
                sfs.ProcessEvents();
        }

        void OnDestroy()
        {
            if (sfs != null)
                sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
        }

        private void LoadData(ISFSObject pars)
        {
            // Destroy is deferred to the end of the frame, so the old room objects stay under
            // listRoomPanel during this call.
            foreach (Transform child in listRoomPanel.transform)
            {
                Destroy(child.gameObject);
            }

            ISFSArray roomList = pars.GetSFSArray("room_list");
            List<ChatRoom> listRoom = new List<ChatRoom>();

            int size = roomList.Count;
            for (int i = 0; i < size; i++)
            {
                ISFSObject room = roomList.GetSFSObject(i);
                GameObject roomObj = Instantiate(Resources.Load("Prefaps/Chat/RoomName")) as GameObject;
                ChatRoom r = roomObj.GetComponent<ChatRoom>();
                
                // Fields are read from the server object into the ChatRoom component, which also
                // keeps the click handler and message cache for that room.
                r.roomId = room.GetUtfString("room_id");
                r.title.text = room.GetUtfString("room_name");
                r.isActive = room.GetBool("room_active");

                r.iconPath = room.GetUtfString("room_icon");                
                r.iconActivePath = room.GetUtfString("room_icon_active");

                // An active room takes the selection and active styling. Icon paths starting with
                // "icon_" load from the icon folder, and all others load from Sprites/Background.
                if (r.isActive)
                {
                    selectedRoomId = r.roomId;
                    r.roomButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/btn-popup-active");

                    if (r.iconActivePath.StartsWith("icon_"))
                    {
                        r.icon.sprite = Resources.Load<Sprite>("Sprites/IconKing7Games/" + r.iconActivePath);
                    }
                    else
                    {
                        r.icon.sprite = Resources.Load<Sprite>("Sprites/Background/" + r.iconActivePath);
                    }
                }
                else
                {
                    r.roomButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/btn-popup");
                    if (r.iconPath.StartsWith("icon_"))
                    {
                        r.icon.sprite = Resources.Load<Sprite>("Sprites/IconKing7Games/" + r.iconPath);
                    }
                    else
                    {
                        r.icon.sprite = Resources.Load<Sprite>("Sprites/Background/" + r.iconPath);
                    }
                }

                r.roomMsg = room.GetUtfString("message");
                r.isEnabled = room.GetBool("room_enable");
                if (r.isActive)
                {
                    selectedRoomId = r.roomId;
                }

                // r is declared inside the loop, so each closure acts on its own room. A disabled
                // room only shows its message, for 3 seconds and only when the message is
                // non-empty. An enabled room redraws only when it differs from the current
                // selection, so clicking the selected room does nothing.
                r.roomClick = new Button.ButtonClickedEvent();
                r.roomClick.AddListener(() =>
                {
                    if (r.isEnabled == false)
                    {
                        if (!string.IsNullOrEmpty(r.roomMsg))
                        {
                            msgBox._Show(r.roomMsg, 3f);
                        }
                    }
                    else
                    {
                        if (!r.roomId.Equals(selectedRoomId))
                        {
                            selectedRoomId = r.roomId;
                            ChangeRoom();
                        }
                    }
                });
                roomObj.GetComponent<Button>().onClick = r.roomClick;

                // Danh sách tin nhắn:
                r.listMessage = new List<SmsItemData>();
                
                // "message_list" is optional. Without it, the room starts with an empty cache that
                // ReceiveMessage can still append to.
                if (room.ContainsKey("message_list"))
                {
                    ISFSArray roomMsList = room.GetSFSArray("message_list");
                    int mSize = roomMsList.Count;
                    for (int j = 0; j < mSize; j++)
                    {
                        ISFSObject ms = roomMsList.GetSFSObject(j);
                        SmsItemData sms = new SmsItemData();
                        sms.senderId = ms.GetUtfString("userName");
                        sms.displayName = ms.GetUtfString("displayName");
                        sms.avatar = ms.GetUtfString("userAvatar");
                        sms.sendTime = ms.GetUtfString("thoiGian");
                        sms.message = ms.GetUtfString("message");

                        r.listMessage.Add(sms);
                    }
                }

                roomObj.transform.SetParent(listRoomPanel.transform);
                roomObj.transform.localScale = new Vector3(1f, 1f);
                listRoom.Add(r);
            }            

            // With no active room and no selection kept from before, the first room is selected.
            // For example, rooms A and B with neither active select A. This line indexes
            // listRoom[0], so it expects at least one room in that case.
            if (string.IsNullOrEmpty(selectedRoomId))
                selectedRoomId = listRoom[0].roomId;

            ScrollRect sr = mainRoomPanel.GetComponent<ScrollRect>();
            sr.ScrollToTop();
            // ChangeRoom restyles the new buttons and fills the message panel for the chosen room.
            ChangeRoom();
        }

        private void ChangeRoom()
        {
            ChatRoom cr = null;
            // Every room button is restyled, active for the selected id and normal for all others.
            // When several children share the id, for example old ones still awaiting Destroy, cr
            // ends on the last one, which is the newly added one.
            foreach (Transform child in listRoomPanel.transform)
            {
                ChatRoom r = child.GetComponent<ChatRoom>();
                if (r != null)
                {
                    if (r.roomId.Equals(selectedRoomId))
                    {
                        cr = r;

                        // Active
                        r.roomButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/btn-popup-active");
                        if (r.iconActivePath.StartsWith("icon_"))
                        {
                            r.icon.sprite = Resources.Load<Sprite>("Sprites/IconKing7Games/" + r.iconActivePath);
                        }
                        else
                        {
                            r.icon.sprite = Resources.Load<Sprite>("Sprites/Background/" + r.iconActivePath);
                        }                        
                    }
                    else
                    {
                        r.roomButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/btn-popup");
                        if (r.iconPath.StartsWith("icon_"))
                        {
                            r.icon.sprite = Resources.Load<Sprite>("Sprites/IconKing7Games/" + r.iconPath);
                        }
                        else
                        {
                            r.icon.sprite = Resources.Load<Sprite>("Sprites/Background/" + r.iconPath);
                        }
                    }
                }
            }            

            // The message panel is always cleared. If no room matches selectedRoomId, it stays
            // empty.
            foreach (Transform child in listMessagePanel.transform)
            {
                Destroy(child.gameObject);
            }

            if (cr == null)
                return;

            foreach (SmsItemData msItem in cr.listMessage)
            {
                GameObject sms = null;
                // Messages whose sender equals the logged-in user's name use the owner prefab, and
                // all other messages use the normal one.
                if (sfs.MySelf.Name.Equals(msItem.senderId))
                    sms = Instantiate(Resources.Load("Prefaps/Chat/SmsItemOwner")) as GameObject;
                else
                    sms = Instantiate(Resources.Load("Prefaps/Chat/SmsItem")) as GameObject;


                SmsItem smsUI = sms.GetComponent<SmsItem>();

                // Avatar values starting with "http" are downloaded asynchronously. Any other
                // value is a sprite name under Sprites/Avatar.
                if (msItem.avatar.StartsWith("http"))
                {
                    StartCoroutine(LoadWebAvatar(smsUI, msItem.avatar));
                }
                else
                {
                    smsUI.avatar.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + msItem.avatar);
                }

                smsUI.displayName.text = msItem.displayName;
                smsUI.message.text = msItem.message;
                smsUI.sendTime.text = msItem.sendTime;


                smsUI.transform.SetParent(listMessagePanel.transform);
                smsUI.transform.localScale = new Vector3(1f, 1f);

            }

            ScrollRect msCr = mainMessagePanel.GetComponent<ScrollRect>();
            // Jumps to the top (1 on a vertical ScrollRect) and then steps down to the bottom (0),
            // so the newest messages end up in view.
            msCr.verticalNormalizedPosition = 1f;

            StartCoroutine(VerticalScrollTo(msCr, 0f));
        }

        IEnumerator VerticalScrollTo(ScrollRect sr, float pos)
        {
            // Scrolling starts only after a 0.1 second delay.
            yield return new WaitForSeconds(0.1f);

            float step = 0.02f;
            // This loop runs only while the position is below both pos and 0, so with pos = 0 it
            // never runs.
            while (sr.verticalNormalizedPosition < pos && sr.verticalNormalizedPosition < 0)
            {
                sr.verticalNormalizedPosition += step;
                yield return new WaitForSeconds(0.005f);
            }

            // Steps down by 0.02 until the position reaches pos or 0. From 1 down to 0, that takes
            // about 50 steps with a short wait between each.
            while (sr.verticalNormalizedPosition > pos && sr.verticalNormalizedPosition > 0)
            {
                sr.verticalNormalizedPosition -= step;
                yield return new WaitForSeconds(0.005f);
            }
        }

        IEnumerator LoadWebAvatar(SmsItem sms, string url)
        {
            WWW www = new WWW(url);
            yield return www;
            // On a download error the avatar keeps the prefab's sprite.
            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D texture = www.texture;
                // The whole texture becomes the sprite, with the pivot at its bottom-left corner.
                sms.avatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            }
            // Releases the request whether or not it succeeded.
            www.Dispose();
        }

        /// <summary>
        /// Every received message is appended to its room's cache, so switching to that room later
        /// shows it. A UI item is created only when the room is the selected one. Messages for an
        /// unknown room id are dropped.
        /// </summary>
        private void ReceiveMessage(ISFSObject pars)
        {
            string roomId = pars.GetUtfString("room_id");

            foreach (Transform child in listRoomPanel.transform)
            {
                ChatRoom cr = child.gameObject.GetComponent<ChatRoom>();
                if (cr.roomId.Equals(roomId))
                {
                    SmsItemData smsData = new SmsItemData();
                    smsData.senderId = pars.GetUtfString("userName");
                    smsData.avatar = pars.GetUtfString("userAvatar");
                    smsData.displayName = pars.GetUtfString("displayName");
                    smsData.message = pars.GetUtfString("message");
                    smsData.sendTime = pars.GetUtfString("thoiGian");
                    cr.listMessage.Add(smsData);

                    if (roomId.Equals(selectedRoomId))
                    {
                        string senderName = pars.GetUtfString("userName");
                        GameObject sms = null;
                        if (sfs.MySelf.Name.Equals(senderName))
                            sms = Instantiate(Resources.Load("Prefaps/Chat/SmsItemOwner")) as GameObject;
                        else
                            sms = Instantiate(Resources.Load("Prefaps/Chat/SmsItem")) as GameObject;

                        SmsItem smsUI = sms.GetComponent<SmsItem>();

                        string avatarPath = pars.GetUtfString("userAvatar");
                        if (avatarPath.StartsWith("http"))
                        {
                            StartCoroutine(LoadWebAvatar(smsUI, avatarPath));
                        }
                        else
                        {
                            smsUI.avatar.sprite = Resources.Load<Sprite>("Sprites/Avatar/" + avatarPath);
                        }

                        smsUI.displayName.text = pars.GetUtfString("displayName");
                        smsUI.message.text = pars.GetUtfString("message");
                        smsUI.sendTime.text = pars.GetUtfString("thoiGian");


                        smsUI.transform.SetParent(listMessagePanel.transform);
                        smsUI.transform.localScale = new Vector3(1f, 1f);

                        ScrollRect scrollRect = mainMessagePanel.GetComponent<ScrollRect>();

                        // Unlike ChangeRoom, there is no jump to the top first. The list scrolls
                        // from its current position down to the bottom.
                        StartCoroutine(VerticalScrollTo(scrollRect, 0f));
                    }

                    // Room ids are taken as unique, so the search stops at the first match.
                    break;
                }
            }
        }

        public void Show()
        {
            if (!ConnectionManager.IsInitialized)
                return;

            sfs = ConnectionManager.Connection;

            // Removing before adding keeps exactly one subscription when Show is called
            // repeatedly.
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);

            chatPopupPanel.transform.localScale = Vector3.zero;
            // Visibility is switched through the root's scale rather than SetActive, so this
            // object stays active and keeps running FixedUpdate and its coroutines.
            gameObject.transform.localScale = Vector3.one;

            StartCoroutine(Commons.MoveObjectToLocalPos(chatPopupPanel.gameObject, chatPopupPanel.transform.localPosition, Vector3.one, 0.3f, true, false, 0f));

            ISFSObject parameters = SFSObject.NewInstance();
            // Sent with empty parameters. The room list itself is built when a CHAT_ROOM_STATE
            // response arrives.
            sfs.Send(new ExtensionRequest("CHAT_ACTIVED", parameters));
        }

        public void Hide()
        {
            StartCoroutine(hide());
        }

        IEnumerator hide()
        {
            // The server is notified and the listener removed first. sfs itself stays assigned, so
            // FixedUpdate keeps processing events.
            if (sfs != null)
            {
                ISFSObject parameters = SFSObject.NewInstance();
                sfs.Send(new ExtensionRequest("CHAT_DEACTIVED", parameters));
                sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, ResponseReceived);
            }

            StartCoroutine(Commons.MoveObjectToLocalPos(chatPopupPanel.gameObject, chatPopupPanel.transform.localPosition, Vector3.zero, 0.3f, true, false, 0f));

            // The 0.4f wait outlasts the 0.3f given to the helper, so the root is scaled to zero
            // after the panel animation has had its time.
            yield return new WaitForSeconds(0.4f);
            gameObject.transform.localScale = Vector3.zero;
        }

        public void Send_OnClick()
        {
            if (string.IsNullOrEmpty(txtMessage.text))
                return;

            // The message is not drawn here. It appears through ReceiveMessage when a successful
            // CHAT_SEND_MSG response comes back.
            if (sfs != null)
            {
                ISFSObject parameters = SFSObject.NewInstance();
                parameters.PutUtfString("room_id", selectedRoomId);
                parameters.PutUtfString("message", txtMessage.text);

                sfs.Send(new ExtensionRequest("CHAT_SEND_MSG", parameters));
            }

            // The input is cleared even when sfs is null and nothing was sent.
            txtMessage.text = string.Empty;
        }
    }
}
