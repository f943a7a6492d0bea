/*
 * Logs a user in over a new SmartFox connection to the "InitZone" zone, then opens the next scene.
 * The steps run in a fixed order. LoginClick checks the fields and connects, OnConnection sends
 * the login request, OnLogin stores the returned account data and asks for GET_USER_INFO, and
 * OnResponse picks the scene from that reply. Events reach these handlers only when Update calls
 * ProcessEvents. The waiting indicator started on click is stopped on connection failure, on login
 * error or on the GET_USER_INFO reply.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Network;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Casino.Login
{
    public class GameLoginController : MonoBehaviour
    {
        private Sfs2X.SmartFox sfs;
        private ModalPanel modalPanel;
        public InputField txtUserName;
        public InputField txtPassword;

        private void Awake()
        {
            this.modalPanel = ModalPanel.Instance();
            // The modal panel is styled once here and reused for every message this screen shows.
            this.modalPanel.Opacity = 0.9f;
            this.modalPanel.Style = ModelStyle.DEFAULT;
        }

        public void LoginClick()
        {
            // Blank or whitespace-only fields stop the login before any connection is made.
            if (txtUserName.text.Trim() == string.Empty)
            {
                this.modalPanel.Show(GameConfig.Register_UserNameNotEmpty);
                return;
            }
            if (txtPassword.text.Trim() == string.Empty)
            {
                this.modalPanel.Show(GameConfig.Register_PasswordInvalid);
                return;
            }
            Waiting.Start();
            // A previous attempt's connection is disconnected and replaced, so each click starts
            // from a new connection with its own listeners.
            if (this.sfs != null)
                this.sfs.Disconnect();
            this.sfs = new Sfs2X.SmartFox();
            // With ThreadSafeMode the library queues events until ProcessEvents is called in
            // Update.
            this.sfs.ThreadSafeMode = true;
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.CONNECTION, this.OnConnection);
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, this.OnResponse);
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.LOGIN, this.OnLogin);
            this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.LOGIN_ERROR, this.OnLoginError);
            ConfigData _configuration = new ConfigData();
            _configuration.Host = Config.SFS_DEFAULT_HOST;
            _configuration.Port = Config.SFS_DEFAULT_TCP_PORT;
            _configuration.Zone = "InitZone";
            this.sfs.Connect(_configuration);
        }

        public void RegisterClick()
        {
            if (this.sfs != null)
                this.sfs.Disconnect();
            AutoFade.LoadLevel(GameConfig.SCENE_REGISTER);
        }

        private void OnConnection(Sfs2X.Core.BaseEvent evt)
        {
            // success is false when the connection could not be opened, and no login is tried
            // then.
            if ((bool)evt.Params["success"])
            {
                // The username is trimmed and lowercased, the same form that OnLogin stores.
                string _userName = txtUserName.text.Trim().ToLower();
                string _password = txtPassword.text.Trim();
                ISFSObject _sfsObject = SFSObject.NewInstance();
                _sfsObject.PutUtfString("type", "login");
                _sfsObject.PutInt("version", GameConfig.CLIENT_VERSION);
                // The extra parameters carry the login type, the client version and an MD5 hash of
                // the password.
                _sfsObject.PutUtfString("pass", Casino.Utility.Util.CalculateMD5Hash(_password));
                // The shared ConnectionManager.Connection is set to this connection before logging
                // in; the game scenes read it in their Awake.
                ConnectionManager.Connection = this.sfs;
                this.sfs.Send(new LoginRequest(_userName, _password, "InitZone", _sfsObject));
            }
            else
            {
                Waiting.Stop();
                this.modalPanel.Show("Connection failed; is the server running at all?");
            }
        }

        private void OnLogin(Sfs2X.Core.BaseEvent evt)
        {
            GameUserData.SetUserName(txtUserName.text.Trim().ToLower());
            GameUserData.SetPassword(txtPassword.text.Trim());
            GameUserData.SetLoginType("login");
            var _data = evt.Params["data"] as SFSObject;
            GameUserData.SetUserToken(_data.GetUtfString("token"));
            GameUserData.SetUserID(_data.GetUtfString("userID"));
            GameUserData.SetUserAvatar(_data.GetUtfString("userAvatar"));
            // game_server_id is optional; without it, the default host is stored.
            GameUserData.SetGameServerId(!_data.ContainsKey("game_server_id") ? Config.SFS_DEFAULT_HOST : _data.GetUtfString("game_server_id"));
            GameUserData.SetInactiveGames(_data.GetUtfStringArray("inactiveGames"));
            GameUserData.SetFBShareLink(_data.GetUtfString("fbShareLink"));
            GameUserData.SetBonusLoginCoin(_data.GetDouble("bonusLoginCoin"));
            GameUserData.SetServerTexts(_data);
            GameUserData.SetLoadNotification(true);
            StartCoroutine(UserFriends.ChangeState(UserFriends.USER_STATE_ONLINE, GameUserData.GetGameServerId()));
            UserFriends.CleanFriendList();

            ISFSObject obj = SFSObject.NewInstance();
            obj.PutUtfString("token", GameUserData.GetUserToken());
            obj.PutUtfString("UserID", GameUserData.GetUserID());
            // The login is complete only when the reply to this request arrives in OnResponse.
            ConnectionManager.SendRequest("GET_USER_INFO", obj);
        }

        private void OnLoginError(Sfs2X.Core.BaseEvent evt)
        {
            Waiting.Stop();
            modalPanel.Show((string)evt.Params["errorMessage"]);
        }

        private void OnResponse(Sfs2X.Core.BaseEvent evt)
        {
            string cmd = evt.Params["cmd"] as string;
            ISFSObject data = (evt.Params["params"] as SFSObject);

            if (cmd == "GET_USER_INFO")
            {
                Waiting.Stop();
                if (data.GetBool("status"))
                {
                    GameUserData.SetIsAutoLogin(true);
                    // A UserRole variable equal to 2 sends the user to the Tài Xỉu admin scene
                    // instead of the casino.
                    bool isAdmin = sfs.MySelf.ContainsVariable("UserRole") && sfs.MySelf.GetVariable("UserRole").GetIntValue() == 2;
                    // Listeners are removed before the scene change so these handlers stop
                    // reacting to the connection, which stays in ConnectionManager.
                    sfs.RemoveAllEventListeners();
                    AutoFade.LoadLevel(isAdmin ? GameConfig.SCENE_TAIXIU_ADMIN : GameConfig.SCENE_CASINO_GAME);
                }
                else
                {
                    // On a failed reply the message is shown and the screen stays, with the
                    // connection still open.
                    modalPanel.Show(data.GetUtfString("message"));
                }
            }
        }

        private void Update()
        {
            if (this.sfs != null)
                this.sfs.ProcessEvents();
        }
    }
}
