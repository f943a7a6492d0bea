using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Casino.Chan
{
    public static class Utils
    {
        // Xoay đối tượng thêm angle độ (trục z) trong time giây
        public static IEnumerator Rotate(GameObject obj, float angle, float time)
        {
            float done = 0;
            while (done < time)
            {
                float step = Mathf.Min(Time.deltaTime, time - done);
                obj.transform.Rotate(0, 0, angle * step / time);
                done += step;
                yield return null;
            }
        }

        // Bài ăn có chíu: đủ 4 lá một quân (id / 4), trong đó có lá chíu
        public static bool CoChiu(List<int> cardLeft, List<int> cardChiu)
        {
            return cardChiu.Any(c => cardLeft.Count(x => x / 4 == c / 4) == 4);
        }
    }
}
