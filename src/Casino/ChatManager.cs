/*
 * Runs a quick in-room chat panel over a SmartFox connection. Quick-chat phrases and emoticon
 * codes are sent as public messages, with an "isIcon" flag telling the two kinds apart. Buttons
 * are built from prefabs, and each button's click event is a closure that captures its own item.
 * Start takes the shared connection and builds only the 30 emoticon buttons. Quick-chat buttons
 * appear only after SetQuickChatList is called. Every send path and the close button end in the
 * Hide coroutine, which animates the first child of _panelContent closed and then deactivates the
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

using Scripts.Network;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Requests;
using System.Linq;

namespace Casino
{
    public class ChatManager : MonoBehaviour
    {
        /// <summary>
        /// Default quick-chat phrases. Nothing turns them into buttons until SetQuickChatList
        /// replaces the list and calls LoadQuickChatList.
        /// </summary>
        private List<string> _quickChatList = new List<string>()
        {
            "Nhanh lên",
            "Cháy rồi",
            "Đen vãi...",
            "Ăn đêêê",
            "Mình xin",
            "Xin con chốt",
            "Hay lắm",
            "Nhọ quá",
            "Xin chào",
            "Bắt đầu đi",
            "Sẵn sàng đi",
            "Sắp Ù rồi"
        };

        /// <summary>
        /// Root of the panel. Its first child is the part that Show, Hide and ChatHide_OnClick
        /// animate or hit-test.
        /// </summary>
        public GameObject _panelContent;
        /// <summary>
        /// The parents of this panel and of _panelEmoticonList are the tab containers that get
        /// toggled, and each parent holds the ScrollRect that Show scrolls.
        /// </summary>
        public GameObject _panelQuickChatList;
        public GameObject _panelEmoticonList;
        public Button _btnSubmit;

        public Button _btnEmo;
        public Button _btnQuickChat;

        public Text _txtChatList;
        public GameObject _listChatPanel;

        public InputField _txtChatContent;

        /// <summary>
        /// Assigned only in Start, and only when ConnectionManager is initialized. While it stays
        /// null, FixedUpdate and OnDestroy skip their work.
        /// </summary>
        private SmartFox sfs;

        void Awake()
        {
            // Keeps the player loop and therefore FixedUpdate's event processing running while the
            // application is unfocused.
            Application.runInBackground = true;
        }

        void Start()
        {
            // Without an initialized connection, Start returns here, so no listener, emoticon
            // buttons or default tab are set up.
            if (ConnectionManager.IsInitialized)
                sfs = ConnectionManager.Connection;
            else
                return;            

            // Paired with the removal in OnDestroy, so the connection does not keep calling into a
            // destroyed component.
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);

            ScrollRect sr = _listChatPanel.GetComponent<ScrollRect>();
            sr.ScrollToBottom();

            LoadIconButtonList();
            // Makes the quick-chat tab the one shown first.
            QuickChat_OnClick();
        }

        void FixedUpdate()
        {
            // SmartFox queues incoming events, and ProcessEvents dispatches them to listeners on
            // Unity's main thread once per fixed step.
            if(sfs != null)
                sfs.ProcessEvents();
        }

        void OnDestroy()
        {
            if (sfs != null)
                sfs.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        }

        public void SetQuickChatList(List<string> list)
        {
            // Copies the caller's list, so later changes to that list do not alter the phrases
            // bound here.
            _quickChatList = new List<string>(list);
            // New buttons are appended under _panelQuickChatList. Buttons from an earlier call are
            // not removed.
            LoadQuickChatList();
        }

        private void LoadQuickChatList()
        {
            List<QuickChatItem> listQuickChat = new List<QuickChatItem>();
            for (int i = 0; i < _quickChatList.Count; i++)
            {
                // qcItem is declared inside the loop body, so each listener captures its own item
                // and sends that item's phrase.
                QuickChatItem qcItem = new QuickChatItem();
                qcItem.buttonName = _quickChatList[i];
                qcItem.quickChatClick = new Button.ButtonClickedEvent();
                qcItem.quickChatClick.AddListener(() =>
                {
                    DoQuickChat(qcItem.buttonName);
                });
                listQuickChat.Add(qcItem);
            }
            BindQuickChatList(listQuickChat);
        }

        private void BindQuickChatList(List<QuickChatItem> qcList)
        {
            for (int i = 0; i < qcList.Count; i++)
            {
                GameObject qcButton = Instantiate(Resources.Load("Prefaps/Chat/QuickChatButton")) as GameObject;
                qcButton.GetComponentInChildren<Text>().text = qcList[i].buttonName;
                // Replaces the prefab's whole onClick event with the prepared one, instead of
                // adding a listener to it.
                qcButton.GetComponent<Button>().onClick = qcList[i].quickChatClick;
                qcButton.transform.SetParent(_panelQuickChatList.transform);
                // SetParent keeps world transforms by default, which can change local scale under
                // a scaled canvas. The scale is therefore reset to 1 after parenting.
                qcButton.transform.localScale = new Vector3(1f, 1f);
            }
        }

        private void LoadIconButtonList()
        {
            List<ChatIconItem> ciList = new List<ChatIconItem>();
            // Builds icons 1 to 30. The code is zero-padded to two digits, so i = 7 gives "Emo_07"
            // and i = 12 gives "Emo_12".
            for (int i = 1; i < 31; i++)
            {
                ChatIconItem ciItem = new ChatIconItem();
                ciItem.iconCode = "Emo_" + (i >= 10 ? i.ToString() : "0" + i.ToString());
                ciItem.IconButtonClick = new Button.ButtonClickedEvent();
                ciItem.IconButtonClick.AddListener(() =>
                {
                    DoIconClick(ciItem.iconCode);
                });
                ciList.Add(ciItem);
            }
            BindIconButtonList(ciList);
        }

        private void BindIconButtonList(List<ChatIconItem> ciList)
        {
            for (int i = 0; i < ciList.Count; i++)
            {
                GameObject iButton = Instantiate(Resources.Load("Prefaps/Chat/IconChatButton")) as GameObject;
                iButton.GetComponent<Button>().onClick = ciList[i].IconButtonClick;
               
                // Each band of five indices loads its own atlas and looks up the sprite named (i +
                // 1) + "_000.png". For example, i = 7 falls in the "6_10" atlas and takes
                // "8_000.png", which matches the button's code "Emo_08".
                if (i < 5)
                    iButton.GetComponent<Button>().image.sprite = Resources.LoadAll<Sprite>("Sprites/Emoticon/atlasSprites_1_5").FirstOrDefault(p => p.name.Equals((i + 1) + "_000.png"));
                else if(i < 10)
                    iButton.GetComponent<Button>().image.sprite = Resources.LoadAll<Sprite>("Sprites/Emoticon/atlasSprites_6_10").FirstOrDefault(p => p.name.Equals((i + 1) + "_000.png"));
                else if (i < 15)
                    iButton.GetComponent<Button>().image.sprite = Resources.LoadAll<Sprite>("Sprites/Emoticon/atlasSprites_11_15").FirstOrDefault(p => p.name.Equals((i + 1) + "_000.png"));
                else if(i < 20)
                    iButton.GetComponent<Button>().image.sprite = Resources.LoadAll<Sprite>("Sprites/Emoticon/atlasSprites_16_20").FirstOrDefault(p => p.name.Equals((i + 1) + "_000.png"));
                else if (i < 25)
                    iButton.GetComponent<Button>().image.sprite = Resources.LoadAll<Sprite>("Sprites/Emoticon/atlasSprites_21_25").FirstOrDefault(p => p.name.Equals((i + 1) + "_000.png"));
                else if (i < 30)
                    iButton.GetComponent<Button>().image.sprite = Resources.LoadAll<Sprite>("Sprites/Emoticon/atlasSprites_26_30").FirstOrDefault(p => p.name.Equals((i + 1) + "_000.png"));

                iButton.transform.SetParent(_panelEmoticonList.transform);
                iButton.transform.localScale = new Vector3(1f, 1f);
            }
        }

        private void DoQuickChat(string msg)
        {
            ISFSObject parameters = SFSObject.NewInstance();
            // Receivers use this flag to tell plain text from an emoticon code. DoIconClick sends
            // true, and both text paths send false.
            parameters.PutBool("isIcon", false);
            sfs.Send(new PublicMessageRequest(msg, parameters));
            // Every send closes the panel right away.
            StartCoroutine(Hide());
        }

        private void DoIconClick(string iconCode)
        {
            ISFSObject parameters = SFSObject.NewInstance();
            parameters.PutBool("isIcon", true);
            sfs.Send(new PublicMessageRequest(iconCode, parameters));
            StartCoroutine(Hide());
        }

        private void OnPublicMessage(BaseEvent evt)
        {
        }

        private void SetSubmitChatEnable(bool enable)
        {
            // Setting interactable on each list's CanvasGroup switches all buttons under that list
            // at once. The submit button's component is enabled or disabled directly.
            _panelQuickChatList.GetComponent<CanvasGroup>().interactable = enable;
            _panelEmoticonList.GetComponent<CanvasGroup>().interactable = enable;
            _btnSubmit.enabled = enable;
        }

        private IEnumerator ChatDelay()
        {
            SetSubmitChatEnable(false);
            // Sends stay blocked for 3 seconds between the two calls.
            yield return new WaitForSeconds(3f);
            SetSubmitChatEnable(true);
        }

        public void ChatClose_OnClick()
        {
            StartCoroutine(Hide());
        }

        public void ChatHide_OnClick()
        {
            // Hit-tests the pointer against the first child's rectangle. A click inside keeps the
            // panel open, and a click anywhere else starts Hide.
            RectTransform rect = _panelContent.transform.GetChild(0).GetComponent<RectTransform>();

            Vector2 mousePos = Input.mousePosition;
            Vector3[] v = new Vector3[4];
            rect.GetWorldCorners(v);
            // v[0]: left, bottom
            // v[2]: right, top
            bool isInArea = ((mousePos.x >= v[0].x && mousePos.x <= v[2].x) && (mousePos.y >= v[0].y && mousePos.y <= v[2].y));
            if (!isInArea)
                StartCoroutine(Hide());
        }

        public void ChatSubmit_OnClick()
        {
            string msg = _txtChatContent.text;
            // Empty input sends nothing and leaves the panel open.
            if (msg.Length == 0) return;

            // The field is cleared before the send, so the panel reopens with an empty input.
            _txtChatContent.text = string.Empty;

            ISFSObject parameters = SFSObject.NewInstance();
            parameters.PutBool("isIcon", false);
            sfs.Send(new PublicMessageRequest(msg, parameters));
            StartCoroutine(Hide());
        }

        public void Emoticon_OnClick()
        {
            _btnEmo.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/gameplay-emo-active");
            _btnQuickChat.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/gameplay-chat");
            // Showing one tab's container and hiding the other switches the visible list.
            // QuickChat_OnClick does the reverse.
            _panelEmoticonList.transform.parent.gameObject.SetActive(true);
            _panelQuickChatList.transform.parent.gameObject.SetActive(false);
        }

        public void QuickChat_OnClick()
        {
            _btnEmo.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/gameplay-emo");
            _btnQuickChat.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Button/gameplay-chat-active");
            _panelEmoticonList.transform.parent.gameObject.SetActive(false);
            _panelQuickChatList.transform.parent.gameObject.SetActive(true);
        }

        public void Show()
        {
            _panelContent.SetActive(true);
            // The child is flattened to y scale 0 before the helper is started with Vector3.one as
            // its target, so the panel opens from a collapsed state.
            _panelContent.transform.GetChild(0).localScale = new Vector3(1f, 0f, 1f);
            StartCoroutine(Commons.MoveObjectToLocalPos(_panelContent.transform.GetChild(0).gameObject, _panelContent.transform.GetChild(0).localPosition, Vector3.one, 0.3f, true, false, 0f));

            ScrollRect sr = null;
            // Picks the ScrollRect of whichever tab is currently visible, so that tab reopens
            // scrolled to its top.
            if (_panelEmoticonList.transform.parent.gameObject.activeSelf)
            {
                sr = _panelEmoticonList.transform.parent.GetComponent<ScrollRect>();
            }
            else
            {
                sr = _panelQuickChatList.transform.parent.GetComponent<ScrollRect>();
            }

            sr.ScrollToTop();
        }

        public IEnumerator Hide()
        {
            // Resets scale to 1 first, so the closing animation starts from the full size even if
            // an opening one was still running.
            _panelContent.transform.GetChild(0).localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToLocalPos(_panelContent.transform.GetChild(0).gameObject, _panelContent.transform.GetChild(0).localPosition, new Vector3(1f, 0f, 1f), 0.3f, true, false, 0f));
            
            // Waits 0.4f, longer than the 0.3f passed to the helper, so the panel is deactivated
            // only after the closing animation has had its time.
            yield return new WaitForSeconds(0.4f);
            _panelContent.SetActive(false);
        }
    }
}
