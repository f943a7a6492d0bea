/*
 * Static Lieng tables: Vietnamese action and hand names, and bet rates.
 */
using System;
using UnityEngine;

namespace Casino.Lieng
{
    public class Constants
    {
        /// <summary>
        /// Index 0 is empty, so names start at index 1 here and in TEN_PAIR.
        /// </summary>
        public static String[] TEN_ACTION = { string.Empty, "úp bỏ", "theo", "tố", "chơi tới bến" };
        public static String[] TEN_PAIR = { string.Empty, "ảnh", "liêng", "liêng đồng chất", "sáp" };
        public static int[] BET_BUTTON_RATE = { 1, 2, 3, 4, 5, 10, 15, 20 };
    }
}
