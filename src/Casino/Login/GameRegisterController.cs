/*
 * Validates a registration form and creates the account by sending a SmartFox login request that
 * carries a "register" marker. A register click checks the username and passwords locally. It then
 * either sends the login at once on a live connection, or opens a new one to the default host and
 * sends it from the connection callback. On login success the returned token, IDs and avatar go
 * into GameUserData and a GET_USER_INFO extension request follows; its reply decides between
 * loading the casino scene and showing the server's message. Update calls ProcessEvents each
 * frame, which is where queued SmartFox events reach the handlers.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Casino.Utility;
using Scripts.Network;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Casino.Login
{
    public class GameRegisterController : MonoBehaviour
    {
        /// <summary>
        /// Connection used for every request here. Awake takes it from ConnectionManager when that
        /// is initialized, RegisterClick otherwise creates it, and it is handed back to
        /// ConnectionManager before the login is sent.
        /// </summary>
        private Sfs2X.SmartFox sfs;
        private ModalPanel modalPanel;
        public InputField txtUserName;
        public InputField txtPassword;
        public InputField txtConfirmPassword;
        private string userName;
        private string passWord;

        private void Awake()
        {
            // Only login and extension listeners go on the shared connection; CONNECTION and
            // CONNECTION_LOST are wired only on a connection built in RegisterClick, since a live
            // one needs no connect step.
            if (ConnectionManager.IsInitialized)
            {
                this.sfs = ConnectionManager.Connection;
                this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, this.OnResponse);
                this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.LOGIN, this.OnLogin);
                this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.LOGIN_ERROR, this.OnLoginError);
            }
            this.modalPanel = ModalPanel.Instance();
            this.modalPanel.Opacity = 0.9f;
            this.modalPanel.Style = ModelStyle.DEFAULT;
        }

        public void RegisterClick()
        {
            // Checks run in order and stop at the first failure with a modal message. The username
            // is trimmed first, so "  ab  " is judged as "ab" and fails the 6-character minimum.
            string _userNameRegister = txtUserName.text.Trim();
            if (_userNameRegister == string.Empty)
            {
                this.modalPanel.Show(GameConfig.Register_UserNameNotEmpty);
                return;
            }
            else if (_userNameRegister.Length < 6)
            {
                this.modalPanel.Show("Tên đăng nhập phải ít nhất 6 kí tự");
                return;
            }
            else
            {
                // Allows only ASCII letters, digits and underscore: "user_01" passes, while
                // "user-01" or a name with accented letters fails.
                Match oMatch = Regex.Match(_userNameRegister, "^[a-zA-Z0-9_]+$", RegexOptions.IgnoreCase);
                if (!oMatch.Success)
                {
                    this.modalPanel.Show("Tên đăng nhập chỉ chứa kí tự chữ và số và dấu _");
                    return;
                }
            }

            // Both fields are trimmed before comparison, so a trailing space typed in only one of
            // them still matches.
            string _passwordRegister = this.txtPassword.text.Trim();
            string _confirmPasswordRegister = this.txtConfirmPassword.text.Trim();

            // The trimmed password must be 6 to 20 characters; an empty password fails this first
            // check.
            if (_passwordRegister.Length < 6)
            {
                this.modalPanel.Show(GameConfig.Register_PasswordInvalid);
                return;
            }
            else if (_passwordRegister.Length > 20)
            {
                this.modalPanel.Show("Mật khẩu không dài quá 20 kí tự");
                return;
            }

            if (_passwordRegister == _confirmPasswordRegister)
            {
                // The waiting indicator stays up until a failed connect, a login error or the
                // GET_USER_INFO reply stops it.
                Waiting.Start();
                // A missing or disconnected connection is replaced by a fresh one, and the login
                // then waits for OnConnection instead of being sent here.
                if (this.sfs == null || !this.sfs.IsConnected)
                {
                    this.sfs = new Sfs2X.SmartFox();
                    // With ThreadSafeMode on, events are queued until ProcessEvents runs in
                    // Update.
                    this.sfs.ThreadSafeMode = true;
                    this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.CONNECTION, this.OnConnection);
                    this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.CONNECTION_LOST, this.OnConnectionLost);
                    this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.EXTENSION_RESPONSE, this.OnResponse);
                    this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.USER_VARIABLES_UPDATE, this.OnUserVariableUpdate);
                    this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.LOGIN, this.OnLogin);
                    this.sfs.AddEventListener(Sfs2X.Core.SFSEvent.LOGIN_ERROR, this.OnLoginError);
                    ConfigData _configuration = new ConfigData();
                    _configuration.Host = Config.SFS_DEFAULT_HOST;
                    _configuration.Port = Config.SFS_DEFAULT_TCP_PORT;
                    // Same zone as the one named in the LoginRequest.
                    _configuration.Zone = "InitZone";

                    this.sfs.Connect(_configuration);
                }
                else
                {
                    // Already connected, so the login goes out now. The username is lowercased, so
                    // "Alice_1" registers as "alice_1", and the password's MD5 hash is sent both
                    // as the login password and as "pass".
                    Commons.WriteLog("Register ");
                    string _userName = txtUserName.text.Trim().ToLower();
                    string _password = txtPassword.text.Trim();
                    string _passwordMD5 = Casino.Utility.Util.CalculateMD5Hash(_password);
                    GameUserData.SetUserName(_userName);
                    // Publishing the connection before the send lets ConnectionManager.SendRequest
                    // in GetUserInfo use this same connection.
                    ConnectionManager.Connection = this.sfs;
                    ISFSObject _sfsObject = SFSObject.NewInstance();
                    _sfsObject.PutUtfString("type", "register");
                    _sfsObject.PutUtfString("partnerId", GameConfig.PARTNER_ID);
                    _sfsObject.PutUtfString("pass", _passwordMD5);
                    this.sfs.Send(new LoginRequest(_userName, _passwordMD5, "InitZone", _sfsObject));
                }
            }
            else
            {
                this.modalPanel.Show(GameConfig.Register_PasswordConfirmNotCorrect);
                return;
            }
        }

        private void OnConnection(Sfs2X.Core.BaseEvent evt)
        {
            // The form fields are read again at callback time, so the values sent are those
            // present when the connection completes.
            if ((bool)evt.Params["success"])
            {
                Commons.WriteLog("Register OnConnection");
                string _userName = txtUserName.text.Trim().ToLower();
                string _password = txtPassword.text.Trim();
                string _passwordMD5 = Casino.Utility.Util.CalculateMD5Hash(_password);
                GameUserData.SetUserName(_userName);
                ConnectionManager.Connection = this.sfs;
                ISFSObject _sfsObject = SFSObject.NewInstance();
                _sfsObject.PutUtfString("type", "register");
                _sfsObject.PutUtfString("partnerId", GameConfig.PARTNER_ID);
                _sfsObject.PutUtfString("pass", _passwordMD5);
                this.sfs.Send(new LoginRequest(_userName, _passwordMD5, "InitZone", _sfsObject));
            }
            else
            {
                // After a failed connect the new sfs object is kept; it stays disconnected, so the
                // next click builds another.
                Waiting.Stop();
                this.modalPanel.Show("Connection failed; is the server running at all?");
            }
        }

        private void OnConnectionLost(Sfs2X.Core.BaseEvent evt)
        {
        }

        private void Start()
        {
            // On a new player, music, sound and vibration are each switched on if off, before
            // UpdateNewPlayer is called.
            if (GameUserData.IsNewPlayer())
            {
                if (!GameUserData.IsMusicOn())
                    GameUserData.SetMusic();

                if (!GameUserData.IsSoundOn())
                    GameUserData.SetSound();

                if (!GameUserData.IsVibrateOn())
                    GameUserData.SetVibrate();

                GameUserData.UpdateNewPlayer();
            }

        }

        private void Update()
        {
            // sfs stays null until Awake or RegisterClick sets it, and events are pumped only once
            // it exists.
            if (this.sfs != null)
            {
                this.sfs.ProcessEvents();
            }
        }
        private void ChangeOpacity(Image c, float duration)
        {
            Color _color = c.color;
            // PingPong runs from 0 to duration/2, and dividing by duration keeps alpha between 0
            // and 0.5; with duration 2 at time 0.5, alpha is 0.25.
            _color.a = Mathf.PingPong(Time.time, duration / 2) / duration;
            c.color = _color;
        }

        private void OnLogin(Sfs2X.Core.BaseEvent evt)
        {
            Debug.Log("OnLogin");
            // The trimmed password is stored as typed, not as its hash.
            GameUserData.SetPassword(txtPassword.text.Trim());
            GameUserData.SetIsRememberUsername(true);
            var _data = evt.Params["data"] as SFSObject;
            GameUserData.SetUserToken(_data.GetUtfString("token"));
            GameUserData.SetUserID(_data.GetUtfString("userID"));
            GameUserData.SetUserAvatar(_data.GetUtfString("userAvatar"));
            // When the reply has no game_server_id, the default SmartFox host is stored instead.
            GameUserData.SetGameServerId(!_data.ContainsKey("game_server_id") ? Config.SFS_DEFAULT_HOST : _data.GetUtfString("game_server_id"));
            GameUserData.SetServerTexts(_data);

            //Set User online

            StartCoroutine(UserFriends.ChangeState(UserFriends.USER_STATE_ONLINE ,GameUserData.GetGameServerId()));

            UserFriends.CleanFriendList();
            GameUserData.SetRegisterDate();
            // Its reply arrives in OnResponse under the command GET_USER_INFO.
            GetUserInfo();
        }

        /// <summary>
        /// Req Info UserID last login. after login
        /// </summary>
        public void GetUserInfo()
        {
            ISFSObject obj = SFSObject.NewInstance();
            obj.PutUtfString("token", GameUserData.GetUserToken());
            obj.PutUtfString("UserID", GameUserData.GetUserID());
            // Goes through ConnectionManager, which points at this.sfs by the time login has
            // succeeded.
            ConnectionManager.SendRequest("GET_USER_INFO", obj);
        }
        private void OnUserVariableUpdate(Sfs2X.Core.BaseEvent evt)
        {
        }

        private void OnLoginError(Sfs2X.Core.BaseEvent evt)
        {
            // The server's error text is shown unchanged and the waiting indicator is cleared.
            string message = (string)evt.Params["errorMessage"];
            Waiting.Stop();
            modalPanel.Show(message);

        }

        public void BackLoginScene()
        {
            // Dropping listeners before the scene change keeps this controller's handlers from
            // firing on a connection that outlives it.
            if (this.sfs != null)
                this.sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel(GameConfig.SCENE_LOGIN);
        }

        private void OnResponse(Sfs2X.Core.BaseEvent evt)
        {
            string cmd = evt.Params["cmd"] as string;
            ISFSObject data = (evt.Params["params"] as SFSObject);

            // Only GET_USER_INFO is handled. Auto-login is set before the status is read, so it is
            // set on both success and failure.
            if (cmd == "GET_USER_INFO")
            {
                GameUserData.SetIsAutoLogin(true);

                Waiting.Stop();
                if (data.GetBool("status")) //login credentials accepted
                {
                    GameUserData.SetIsNewMember(true);
                    // Listeners are removed before the connection is handed on, so these handlers
                    // stop receiving its events in the casino scene.
                    sfs.RemoveAllEventListeners();
                    Scripts.Network.ConnectionManager.Connection = this.sfs;
                    AutoFade.LoadLevel(GameConfig.SCENE_CASINO_GAME);
                }
                else
                {
                    string message = data.GetUtfString("message");

                    modalPanel.Show(message);
                }
            }
        }
    }
}
