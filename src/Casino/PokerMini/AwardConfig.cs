/*
 * Plain data holders for an award configuration: a currency code, two fee values and a list of
 * award items, each with textures, title, level and icon-load flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Casino.PokerMini
{
    public class AwardConfig
    {
        public string CurrencyCode;
        public double Quay1LanFee;
        public double Quay10LanFee;
        public List<AwardConfigItem> AwardList;
    }

    public class AwardConfigItem
    {
        public string itemID;
        public Texture2D icon;
        public Texture2D icon_inactive;
        public string title;
        public int importantLevel;
        public bool isLoadIconDone;
        public bool isLoadIconInactiveDone;
    }
}
