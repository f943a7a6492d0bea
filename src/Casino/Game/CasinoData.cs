/*
 * Four serializable data records that hold only public fields and no logic; [Serializable] lets
 * Unity save them and show them in the Inspector. Every record except LichSuNapItem carries a
 * Button.ButtonClickedEvent, so click handlers can be wired per entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Casino.Game
{
    [Serializable]
    public class TyGiaItem
    {
        public int index;

   
        public string loaiThe;
        /// <summary>
        /// Numeric amount; the string field after it names its unit as text.
        /// </summary>
        public double vatPhamQut;
        public string vatPhamCurrency;
        public double giaBan;
        public string giaBanCurrency;

        public string cuPhapSms;

        /// <summary>
        /// Serialized UnityEvent; listeners added in the Inspector or by AddListener run when it is
        /// invoked.
        /// </summary>
        public Button.ButtonClickedEvent btnClick;

        public string itemId;

    }

    [Serializable]
    public class SmsItem
    {
        public int index;
        public double menhGia;
        public string donViTien;
        public double quydoi;
        public string donViGame;

        public Button.ButtonClickedEvent smsClick;
        public string codeVT;
        public string codeVI;
        public string codeMO;

    }
    [Serializable]
    public class LichSuNapItem
    {
        public int index;
        public string type;
        public string loaiThe;
        public double giaThe;
        public string donviThe;
        public string donViTienGame;
        public double giaTienGame;
        public string serial;
        public string code;
        /// <summary>
        /// Kept as a string, so no date parsing happens here.
        /// </summary>
        public string ngayNap;
    }
    [Serializable]
    public class DaiLyItem
    {
        public int index;
        public string name;
        public string username;
        public string phone;
        public string address;
        public string userid;
        public int status;
        public double fee;

        public Button.ButtonClickedEvent btnClick;
    }

}
