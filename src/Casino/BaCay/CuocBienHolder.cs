/*
 * Holds the list of side-bet offers and scales it in or out through Commons.MoveObjectToPos.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X;
using Scripts.Network;
using Sfs2X.Requests;

namespace Casino.BaCay
{
    public class CuocBienHolder : MonoBehaviour
    {

        public void Show()
        {
            transform.localScale = Vector3.zero;
            // Last sibling draws the holder above the other UI under the same parent.
            transform.SetAsLastSibling();
            StartCoroutine(Commons.MoveObjectToPos(this.gameObject, transform.position, Vector3.one, 0.3f));
        }

        public void Hide()
        {
            // Hide only scales the holder and leaves it active.
            transform.localScale = Vector3.one;
            StartCoroutine(Commons.MoveObjectToPos(this.gameObject, transform.position, Vector3.zero, 0.3f));
        }
    }
}
