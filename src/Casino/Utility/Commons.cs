/*
 * Static helpers for Unity UI: short number formatting, coroutine tweens for position, scale and
 * counters, timed popup and chat objects, and sound and vibration that only play when the matching
 * GameUserData setting is on. Most helpers return an IEnumerator that does nothing until the
 * caller passes it to StartCoroutine. The exception is the string-array SoundPlay overload, which
 * starts its own coroutine on the owner. Move and Count are the shared bodies behind the public
 * wrappers.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Utility
{
    public static class Commons
    {
        /// <summary>
        /// 1500 -> "1.5K", 2000000 -> "2M", 3000000000 -> "3B".
        /// </summary>
        public static string GetFriendlyNumber(double number)
        {
            // Thresholds test the absolute value, so negatives get suffixes too: -2500 gives -2.5
            // and prints "-2.5K". The "0.##" format keeps at most two decimals and drops trailing
            // zeros, so 1234567 prints "1.23M".
            double abs = Math.Abs(number);
            if (abs >= 1000000000)
                return (number / 1000000000).ToString("0.##") + "B";
            if (abs >= 1000000)
                return (number / 1000000).ToString("0.##") + "M";
            if (abs >= 1000)
                return (number / 1000).ToString("0.##") + "K";
            return number.ToString("0.##");
        }

        /// <summary>
        /// Di chuyển (vị trí thế giới) và đổi tỉ lệ một đối tượng trong time giây; isActive bật nó lên trước, isDestroy hủy nó khi xong.
        /// </summary>
        public static IEnumerator MoveObjectToPos(GameObject obj, Vector3 pos, Vector3 scale, float time, bool isActive = false, bool isDestroy = false, float delay = 0)
        {
            return Move(obj, pos, scale, time, isActive, isDestroy, delay, false);
        }

        public static IEnumerator MoveObjectToLocalPos(GameObject obj, Vector3 pos, Vector3 scale, float time, bool isActive = false, bool isDestroy = false, float delay = 0)
        {
            return Move(obj, pos, scale, time, isActive, isDestroy, delay, true);
        }

        /// <summary>
        /// Shared body of both move wrappers. The local flag picks localPosition or world position,
        /// and scale is always localScale.
        /// </summary>
        private static IEnumerator Move(GameObject obj, Vector3 pos, Vector3 scale, float time, bool isActive, bool isDestroy, float delay, bool local)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            // Checked after the delay because the object may be destroyed while waiting. Unity's
            // == reports a destroyed object as null.
            if (obj == null)
                yield break;
            if (isActive)
                obj.SetActive(true);
            Transform t = obj.transform;
            // Start values are captured once so each frame interpolates from the original pose.
            // With time 0.5 and elapsed 0.25, k is 0.5, so the object sits halfway.
            Vector3 fromPos = local ? t.localPosition : t.position;
            Vector3 fromScale = t.localScale;
            // If time is zero or less, the loop never runs and the object snaps straight to the
            // target. The loop also ends early if the object is destroyed mid-tween.
            for (float elapsed = 0; elapsed < time && obj != null; elapsed += Time.deltaTime)
            {
                float k = elapsed / time;
                if (local)
                    t.localPosition = Vector3.Lerp(fromPos, pos, k);
                else
                    t.position = Vector3.Lerp(fromPos, pos, k);
                t.localScale = Vector3.Lerp(fromScale, scale, k);
                yield return null;
            }
            if (obj == null)
                yield break;
            // The last frame's k is below 1, so the target pose is written exactly here.
            if (local)
                t.localPosition = pos;
            else
                t.position = pos;
            t.localScale = scale;
            // Destroy happens only after the final pose has been applied.
            if (isDestroy)
                UnityEngine.Object.Destroy(obj);
        }

        /// <summary>
        /// Chạy số tiền từ from tới to trên text trong time giây.
        /// </summary>
        public static IEnumerator CurrencyChange(Text text, double from, double to, float time = 1f, bool dotformat = false)
        {
            // A null format makes Count use GetFriendlyNumber abbreviations. "N0" prints a whole
            // number with group separators.
            return Count(text, from, to, time, dotformat ? "N0" : null);
        }

        public static IEnumerator CurrencyChangeOrigin(Text text, double from, double to, float time, bool dotformat = false)
        {
            // "0" prints the full whole number, with no abbreviation and no separators.
            return Count(text, from, to, time, dotformat ? "N0" : "0");
        }

        private static IEnumerator Count(Text text, double from, double to, float time, string format)
        {
            for (float elapsed = 0; elapsed < time; elapsed += Time.deltaTime)
            {
                // Rounded linear interpolation. Counting from 0 to 1000 over 1 second shows 250 at
                // elapsed 0.25.
                double value = Math.Round(from + (to - from) * elapsed / time);
                text.text = format == null ? GetFriendlyNumber(value) : value.ToString(format);
                yield return null;
            }
            // The loop stops before elapsed reaches time, so the exact target is written last.
            // With time 0 or less, this is the only write.
            text.text = format == null ? GetFriendlyNumber(to) : to.ToString(format);
        }

        public static IEnumerator DelayAction(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }

        /// <summary>
        /// Hiện thông báo nổi trong time giây.
        /// </summary>
        public static IEnumerator ShowMessage(string message, Vector3 pos, float time)
        {
            // The prefab is loaded from Resources on each call, and pos is applied as a local
            // position. The instance is destroyed only when the wait completes.
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefaps/GameEffect/Message"));
            go.transform.localPosition = pos;
            go.GetComponentInChildren<Text>().text = message;
            yield return new WaitForSeconds(time);
            UnityEngine.Object.Destroy(go);
        }

        /// <summary>
        /// Hiện bong bóng chat trên người chơi trong time giây.
        /// </summary>
        public static IEnumerator ShowChat(string message, GameObject player, float time)
        {
            // The bubble is parented to the player's transform, so it follows the player and is
            // destroyed along with it.
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefaps/Chat/ChatBubble"), player.transform);
            go.GetComponentInChildren<Text>().text = message;
            yield return new WaitForSeconds(time);
            UnityEngine.Object.Destroy(go);
        }

        public static Vector3 CenterPosOfRectTransform(RectTransform rect)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. Corners 0 and
            // 2 are opposite, so their midpoint is the centre.
            return (corners[0] + corners[2]) / 2;
        }

        public static Sprite GetCoinSprite(double cash)
        {
            // The sprite switches at exactly 1,000,000: 999999 loads "tien1" and 1000000 loads
            // "tien2".
            return Resources.Load<Sprite>("Sprites/Coins/" + (cash >= 1000000 ? "tien2" : "tien1"));
        }

        public static bool IsEmail(string email)
        {
            return Regex.IsMatch(email ?? string.Empty, @"^[\w\.\-]+@[\w\-]+(\.[\w\-]+)+$");
        }

        public static string getCarrierName()
        {
            return string.Empty;
        }

        public static void SoundPlay(string name, AudioSource source)
        {
            // The clip is reloaded from Resources under "Sounds/" on each call.
            if (!GameUserData.IsSoundOn() || source == null)
                return;
            source.clip = Resources.Load<AudioClip>("Sounds/" + name);
            source.Play();
        }

        public static void SoundPlay(MonoBehaviour owner, string name, AudioSource source)
        {
            SoundPlay(name, source);
        }

        public static void SoundPlay(MonoBehaviour owner, string[] names, AudioSource source)
        {
            // The list runs on the owner's coroutine, so it stops if the owner is disabled or
            // destroyed.
            owner.StartCoroutine(PlayList(names, source));
        }

        private static IEnumerator PlayList(string[] names, AudioSource source)
        {
            foreach (string name in names)
            {
                SoundPlay(name, source);
                // Waits for the current clip's length before the next name. When SoundPlay
                // returned early, this uses whatever clip the source already held, or zero if it
                // has none.
                yield return new WaitForSeconds(source.clip != null ? source.clip.length : 0);
            }
        }

        public static void SoundStop(AudioSource source)
        {
            if (source != null)
                source.Stop();
        }

        /// <summary>
        /// Vòng đếm ngược: phần còn lại của tổng thời gian.
        /// </summary>
        public static void TimerCountDown(Image image, float total, float remain)
        {
            // Fill is the remaining fraction: total 30 and remain 12 give 0.4. A total of zero or
            // less gives 0 instead of dividing.
            image.fillAmount = total > 0 ? remain / total : 0;
        }

        public static void Vibrate()
        {
            if (GameUserData.IsVibrateOn())
                Handheld.Vibrate();
        }

        public static void WriteLog(object message)
        {
            Debug.Log(message);
        }
    }
}
