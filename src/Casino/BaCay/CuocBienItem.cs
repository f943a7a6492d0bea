/*
 * One side-bet offer row inside a CuocBienHolder. Load only fills the texts and stores the rate
 * and player number, and the buttons call the public handlers. Both OK and Cancel remove the row,
 * but only OK sends PLAYER_CUOC_BIEN_CONFIRM. When the last row goes, the holder is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Scripts.Network;

namespace Casino.BaCay
{
    public class CuocBienItem : MonoBehaviour
    {

        public Text txtName;
        public Text txtCash;
        public Button btnOk;
        public Button btnCancel;

        private int noFromPlayer;
        private int betRate;

        public void Load(string name, int noFromPlayer, int betRate,double betCash)
        {
            txtName.text = name;
            txtCash.text ="$"+ Commons.GetFriendlyNumber(betCash);
            this.noFromPlayer = noFromPlayer;
            this.betRate = betRate;
        }



        public void Ok_OnClick()
        {
            ISFSObject ob = SFSObject.NewInstance();
            ob.PutInt("betRate", betRate);
            ob.PutInt("noFromPlayer", noFromPlayer);
            SmartFox sf = ConnectionManager.Connection;
            sf.Send(new ExtensionRequest("PLAYER_CUOC_BIEN_CONFIRM", ob, sf.LastJoinedRoom));
            RemoveItem();
        }

        public void Cancel_OnClick()
        {
            RemoveItem();
        }

        private void RemoveItem()
        {
            // The parent must carry a CuocBienHolder.
            var dad = transform.parent.GetComponent<CuocBienHolder>();
            // The count is read before Destroy. Unity destroys the object only at the end of the
            // frame, so the count still includes this row, and a count of 1 means it was the last
            // one.
            var childs = dad.transform.childCount;
            Destroy(this.gameObject);
            if (childs == 1)
            {
                dad.Hide();
            }
        }
    }
}
