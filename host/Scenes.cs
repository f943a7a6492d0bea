using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Casino.Utility;
using Casino.Login;

namespace Host
{
    /// <summary>
    /// The scene table: what each scene of the game holds (the scenes themselves are not in the project).
    /// The host and the tests register the same table.
    /// </summary>
    public static class Scenes
    {
        public static void Register(string[] args)
        {
            Scene("Login", new SceneObject("LoginController", "Untagged", typeof(GameLoginController)));
            Scene("Register", new SceneObject("RegisterController", "Untagged", typeof(GameRegisterController)));
            Scene("Games");
            Scene(GameConfig.SCENE_TAIXIU_ADMIN);
        }

        // Every scene holds the shared dialog box.
        static void Scene(string name, params SceneObject[] roots)
        {
            SceneManager.Register(name, roots.Append(new SceneObject("ModalPanel", "Untagged", typeof(ModalPanel))).ToArray());
        }
    }
}
