/*
 * Plays a coin shower: ShowMotion restarts a coroutine that spawns coinCount copies of the hidden
 * template coin above the area, drops each to -height, and then deactivates this object.
 */
using System.Collections;
using UnityEngine;

namespace Casino
{
    // Hiệu ứng nổ hũ: mưa đồng xu rơi rồi tự ẩn
    public class CoinDrop : MonoBehaviour
    {
        public GameObject coin;
        public int coinCount = 30;
        public float width = 300f;
        public float height = 400f;
        public float time = 2f;

        private Coroutine cShowMotion;

        public void ShowMotion()
        {
            if (cShowMotion != null)
                StopCoroutine(cShowMotion);
            cShowMotion = StartCoroutine(showMotion());
        }

        IEnumerator showMotion()
        {
            coin.SetActive(false);
            for (int i = 0; i < coinCount; i++)
            {
                GameObject go = Instantiate(coin, transform);
                go.transform.localPosition = new Vector3(Random.Range(-width, width), height + Random.Range(0f, 100f));
                // Delays reach time / 2 and each fall lasts time, so with time = 2 the last coin
                // lands by 3 s, which matches the time * 1.5 wait below.
                StartCoroutine(Commons.MoveObjectToLocalPos(go, new Vector3(go.transform.localPosition.x, -height), Vector3.one, time, true, true, Random.Range(0f, time / 2)));
            }
            yield return new WaitForSeconds(time * 1.5f);
            gameObject.SetActive(false);
        }
    }
}
