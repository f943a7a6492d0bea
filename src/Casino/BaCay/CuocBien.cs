/*
 * A single side-bet offer popup. Load fills the texts, keeps the rate and player number, and wires
 * both buttons. OK sends PLAYER_CUOC_BIEN_CONFIRM with those values and destroys the popup. Cancel
 * only destroys it, so nothing is sent.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X;
using Scripts.Network;
using Sfs2X.Requests;

namespace Casino.BaCay
{
    public class CuocBien : MonoBehaviour
    {
        public Text txtName;
        public Text txtCash;
        public Button btnOk;
        public Button btnCancel;

        /// <summary>
        /// The noFromPlayer and betRate values are stored only so that Ok_OnClick can send them
        /// back to the server.
        /// </summary>
        private int noFromPlayer;
        private int betRate;

        public void Load(string name, int noFromPlayer, int betRate,double betCash)
        {
            txtName.text = name;
            txtCash.text ="$"+Commons.GetFriendlyNumber(betCash);
            this.noFromPlayer = noFromPlayer;
            this.betRate = betRate;
            // The listeners are added in code, so the buttons need no handlers set in the scene.
            btnOk.onClick.AddListener(() =>
            {
                Ok_OnClick();
            });
            btnCancel.onClick.AddListener(() =>
            {
                Cancel_OnClick();
            });
        }

        void Ok_OnClick()
        {
            ISFSObject ob = SFSObject.NewInstance();
            ob.PutInt("betRate", betRate);
            ob.PutInt("noFromPlayer", noFromPlayer);
            SmartFox sf = ConnectionManager.Connection;
            sf.Send(new ExtensionRequest("PLAYER_CUOC_BIEN_CONFIRM", ob,sf.LastJoinedRoom));
            Object.Destroy(this.gameObject);
        }

        void Cancel_OnClick()
        {
            Object.Destroy(this.gameObject);
        }
    }
}
