using System.Collections;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Chan
{
    /// <summary>
    /// Quà online: đếm ngược tới lúc được nhận quà (onlineGiftInfo: remainTime, số giây).
    /// </summary>
    public class OnlineGift : MonoBehaviour
    {
        public Text txtTime;
        public GameObject imgGift; // hiện khi đã nhận được quà

        public void Init(ISFSObject info)
        {
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(CountDown(info.GetInt("remainTime")));
        }

        IEnumerator CountDown(int remain)
        {
            imgGift.SetActive(false);
            for (; remain > 0; remain--)
            {
                txtTime.text = string.Format("{0:00}:{1:00}", remain / 60, remain % 60);
                yield return new WaitForSeconds(1f);
            }
            txtTime.text = "Nhận quà";
            imgGift.SetActive(true);
        }
    }
}
