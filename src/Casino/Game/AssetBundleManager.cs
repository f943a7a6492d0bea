using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Casino.Game
{
    public enum AssetBundleType
    {
        BUNDLE_AVATAR,
        BUNDLE_EMOTICON
    }

    /// <summary>
    /// Tải gói hình (avatar, biểu tượng cảm xúc) một lần và giữ lại.
    /// </summary>
    public static class AssetBundleManager
    {
        public static Dictionary<AssetBundleType, Sprite[]> bundles = new Dictionary<AssetBundleType, Sprite[]>();

        public static IEnumerator DownloadAssetBundle(AssetBundleType type)
        {
            if (!bundles.ContainsKey(type))
                bundles[type] = Resources.LoadAll<Sprite>(type == AssetBundleType.BUNDLE_AVATAR ? "Sprites/Avatar" : "Sprites/Emoticon");
            yield break;
        }
    }
}
