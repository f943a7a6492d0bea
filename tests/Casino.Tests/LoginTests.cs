/*
 * Exercises the login and registration scenes against the test server. Each test starts a scene,
 * fills its fields and presses its buttons through Game.Do text commands. It then checks the
 * modal's text, the active scene or the stored user data. Two tests change shared state, the
 * server's Log writer and the TCP port in Config, and restore it in finally blocks so the tests
 * after them in the same collection run against the usual setup.
 */
using System.IO;
using Casino.Utility;
using Host;
using UnityEngine;
using Xunit;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    [Collection("game")]
    public class LoginTests
    {

        [Fact]
        public void RegisterCreatesTheAccountAndOpensGames()
        {
            string name = Game.RegisterAndEnter();
            Assert.Equal(name, GameUserData.GetUserName());
            // A successful registration stores a non-empty login token next to the name.
            Assert.False(string.IsNullOrEmpty(GameUserData.GetUserToken()));
        }

        [Theory]
        [InlineData("", "123456", "123456", "Hãy nhập tên đăng nhập!")]
        [InlineData("abc", "123456", "123456", "Tên đăng nhập phải ít nhất 6 kí tự")]
        [InlineData("abc def!", "123456", "123456", "Tên đăng nhập chỉ chứa kí tự chữ và số và dấu _")]
        [InlineData("abcdefg", "123", "123", "Mật khẩu ít nhất 6 kí tự!")]
        [InlineData("abcdefg", "123456789012345678901", "123456789012345678901", "Mật khẩu không dài quá 20 kí tự")]
        [InlineData("abcdefg", "123456", "654321", "Xác nhận mật khẩu chưa đúng!")]
        public void RegisterValidatesTheForm(string name, string password, string confirm, string message)
        {
            Game.Start("Register");
            Game.Do("set GameRegisterController.txtUserName " + name,
                    "set GameRegisterController.txtPassword " + password,
                    "set GameRegisterController.txtConfirmPassword " + confirm,
                    "call GameRegisterController.RegisterClick");
            // Asserted without waiting, so each message must appear during the click itself,
            // before any server call.
            Assert.Equal(message, Modal());
            Assert.Equal("Register", Engine.ActiveScene);
        }

        [Fact]
        public void ATakenNameShowsTheServersError()
        {
            Game.Start("Register");
            // tester1 already exists on the server, so registering it again must fail there.
            Game.Do("set GameRegisterController.txtUserName tester1",
                    "set GameRegisterController.txtPassword 123456",
                    "set GameRegisterController.txtConfirmPassword 123456",
                    "call GameRegisterController.RegisterClick");
            Game.Until(() => Modal() != null, "the error");
            Assert.Equal("Register", Engine.ActiveScene);
        }

        // Register over the shared connection while it is still connected: its answer is handled, with the partner as on a new connection.
        [Fact]
        public void RegisterOverTheConnectedConnectionOpensGames()
        {
            // Logging in first leaves the shared connection connected when the Register scene
            // loads.
            Game.Login();
            StringWriter sent = new StringWriter();
            // Synchronized because the server may write its log from threads other than the test's
            // own.
            Shell.Server.Log = TextWriter.Synchronized(sent);
            try
            {
                Game.Do("load Register",
                        "set GameRegisterController.txtUserName " + Game.NewName(),
                        "set GameRegisterController.txtPassword 123456",
                        "set GameRegisterController.txtConfirmPassword 123456",
                        "call GameRegisterController.RegisterClick");
                Game.Until(() => Engine.ActiveScene == "Games", "Games");
            }
            finally { Shell.Server.Log = null; }
            // The logged register request must carry a partnerId, as it does on a new connection.
            Assert.Contains(sent.ToString().Split('\n'), l => l.Contains("\"register\"") && l.Contains("\"partnerId\""));
        }

        [Fact]
        public void AnUnreachableServerStopsTheWait()
        {
            Game.Start("Register");
            int port = Config.SFS_DEFAULT_TCP_PORT;
            // Port 1 makes the connect attempt fail; the original port is put back in finally even
            // when the wait times out.
            Config.SFS_DEFAULT_TCP_PORT = 1;
            try
            {
                Game.Do("set GameRegisterController.txtUserName " + Game.NewName(),
                        "set GameRegisterController.txtPassword 123456",
                        "set GameRegisterController.txtConfirmPassword 123456",
                        "call GameRegisterController.RegisterClick");
                Game.Until(() => Modal() != null, "the message");
            }
            finally { Config.SFS_DEFAULT_TCP_PORT = port; }
            Assert.Equal("Connection failed; is the server running at all?", Modal());
            // The failure must also hide the waiting indicator rather than leave it spinning.
            Assert.False(Waiting.IsShowing);
        }

        [Fact]
        public void LoginWithTheRegisteredAccountOpensGames()
        {
            string name = Game.RegisterAndEnter();
            // Logs in again with the account just created and the password used to register it.
            Game.Login(name, "123456");
            Assert.Equal(name, GameUserData.GetUserName());
        }

        [Fact]
        public void AWrongPasswordShowsTheServersError()
        {
            Game.Start("Login");
            Game.Do("set GameLoginController.txtUserName tester1",
                    "set GameLoginController.txtPassword wrong-one",
                    "call GameLoginController.LoginClick");
            Game.Until(() => Modal() != null, "the error");
            Assert.Equal(GameConfig.Login_WrongPasswordOrUserName, Modal());
            Assert.Equal("Login", Engine.ActiveScene);
        }

        [Fact]
        public void AnEmptyFieldShowsItsMessage()
        {
            Game.Start("Login");
            Game.Do("set GameLoginController.txtUserName tester1", "call GameLoginController.LoginClick");
            Assert.Equal(GameConfig.Register_PasswordInvalid, Modal());
            // A blank user name is checked before the password, so this message replaces the
            // previous one.
            Game.Do("set GameLoginController.txtUserName  ", "call GameLoginController.LoginClick");
            Assert.Equal(GameConfig.Register_UserNameNotEmpty, Modal());
        }

        [Fact]
        public void RegisterFromLoginAndBack()
        {
            Game.Start("Login");
            Game.Do("call GameLoginController.RegisterClick");
            Game.Until(() => Engine.ActiveScene == "Register", "Register");
            Game.Do("call GameRegisterController.BackLoginScene");
            Game.Until(() => Engine.ActiveScene == "Login", "Login");
        }

        [Fact]
        public void AnAdminOpensTheTaiXiuAdminPanel()
        {
            // Game.Login itself waits for the admin's TaiXiu admin scene, so no other assertion is
            // needed.
            Game.Login("admin1", "123456", GameConfig.SCENE_TAIXIU_ADMIN);
        }
    }
}
