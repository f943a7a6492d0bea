using System;
using Casino.Utility;
using Host;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Casino.Tests
{
    /// <summary>
    /// The server stand-in, started once for all tests, as the host starts it.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// The port is known only after Start, so Config is set after it and before any test
        /// connects; every client, ours or the test's own, reads the port from Config.
        /// </summary>
        public ServerFixture()
        {
            // A free port, so that test runs side by side do not meet; the client follows Config.
            Shell.Server = new GameServer.Server(0);
            Shell.Server.Start();
            Casino.Utility.Config.SFS_DEFAULT_TCP_PORT = Shell.Server.Port;
        }

        public void Dispose()
        {
            // Runs once, after the last test of the "game" collection.
            Shell.Server.Stop();
        }
    }

    /// <summary>
    /// The name must match [Collection("game")] on each test class, so that they all share this one
    /// fixture and server.
    /// </summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>
    /// Plays the scenes as a user does through the host: the host's commands and the player loop.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// Counts names handed out in this process; with parallel runs disabled, plain increments
        /// are enough.
        /// </summary>
        static int count;

        /// <summary>
        /// The engine is reset and the scenes registered before the load, so nothing from the
        /// previous test carries over. One frame runs after the load, before the caller acts.
        /// </summary>
        public static void Start(string scene = "Login", params string[] args)
        {
            Application.Quit();
            Engine.Reset();
            Scenes.Register(args);
            SceneManager.LoadScene(scene);
            Engine.Frame();
        }

        /// <summary>
        /// Any text a command returns fails the test and is shown as the actual value.
        /// </summary>
        public static void Do(params string[] lines)
        {
            foreach (string line in lines)
                Assert.Equal(string.Empty, Shell.Execute(line));
        }

        public static void Until(Func<bool> condition, string what, float seconds = 5)
        {
            // On timeout, the message carries the whole screen from "show".
            Assert.True(Engine.RunUntil(condition, seconds), "timed out waiting for " + what + "\n" + Shell.Execute("show"));
        }

        public static string Screen(string name = "")
        {
            return Shell.Execute("show " + name);
        }

        // The message of the shared dialog box, while it is open.
        public static string Modal()
        {
            // Null while the box is closed, so a comparison with a message is false rather than
            // matching text left from an earlier dialog.
            return ModalPanel.Instance().modalPanelObject.activeSelf ? ModalPanel.Instance().txtMessage.text : null;
        }

        // Another user's own connection, logged into a zone (the other side of a table, an invitation or a friend request).
        public static SmartFox Client(string user, string zone = "InitZone")
        {
            SmartFox sfs = new SmartFox();
            // The listener is added before Connect so the login is sent as soon as the connection
            // event is handled.
            sfs.AddEventListener(SFSEvent.CONNECTION, e => sfs.Send(new LoginRequest(user, "", zone)));
            sfs.Connect(new ConfigData { Host = Config.SFS_DEFAULT_HOST, Port = Config.SFS_DEFAULT_TCP_PORT, Zone = zone });
            // This connection's events are dispatched only by ProcessEvents, so the wait has to
            // pump it.
            Until(() => { sfs.ProcessEvents(); return sfs.MySelf != null; }, user + " logged in");
            return sfs;
        }

        // Another user's connection at a table of the zone: logged in, then joined through USER_JOIN_ROOM with these params.
        public static SmartFox Seated(string user, string zone, ISFSObject join)
        {
            SmartFox sfs = Client(user, zone);
            sfs.Send(new ExtensionRequest("USER_JOIN_ROOM", join));
            Until(() => { sfs.ProcessEvents(); return sfs.LastJoinedRoom != null; }, user + " at a table");
            return sfs;
        }

        // The inviter (at its table) invites tester1 through the server, naming a host the client does not know.
        public static void Invite(SmartFox inviter)
        {
            ISFSObject invite = SFSObject.NewInstance(), pars = SFSObject.NewInstance();
            invite.PutUtfString("msg", "Quản Trị mời bạn chơi Tiến Lên Miền Nam");
            invite.PutUtfString("gameName", "Tiến Lên Miền Nam");
            invite.PutUtfString("host", "127.0.0.2");
            invite.PutInt("port", Config.SFS_DEFAULT_TCP_PORT);
            invite.PutInt("roomID", inviter.LastJoinedRoom.Id);
            invite.PutUtfString("password", "");
            pars.PutUtfString("userName", "tester1");
            pars.PutSFSObject("inviteParam", invite);
            inviter.Send(new ExtensionRequest("SEND_INVITE_REQUEST", pars));
            // The wait matches the "msg" above; changing one means changing the other.
            Until(() => Modal() == "Quản Trị mời bạn chơi Tiến Lên Miền Nam", "the invitation");
        }

        // A new user name for each registration, since accounts live as long as the server.
        public static string NewName()
        {
            // For example, process 73456 on its second call gives "user3456_2". The process part
            // keeps runs apart; the counter keeps names apart within a run.
            return "user" + Environment.ProcessId % 10000 + "_" + ++count;
        }

        // Registers a new account from "Login" and waits for "Games".
        public static string RegisterAndEnter()
        {
            string name = NewName();
            Start("Register");
            Do("set GameRegisterController.txtUserName " + name,
               "set GameRegisterController.txtPassword 123456",
               "set GameRegisterController.txtConfirmPassword 123456",
               "call GameRegisterController.RegisterClick");
            Until(() => Engine.ActiveScene == "Games", "Games");
            return name;
        }

        // Logs the seeded account in and waits for the scene it opens.
        public static void Login(string user = "tester1", string password = "123456", string scene = "Games")
        {
            Start("Login");
            Do("set GameLoginController.txtUserName " + user,
               "set GameLoginController.txtPassword " + password,
               "call GameLoginController.LoginClick");
            Until(() => Engine.ActiveScene == scene, scene);
        }
    }
}
