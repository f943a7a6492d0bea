/*
 * Shows a room's cash amount and picks its table background sprite from the currency and whether
 * the room is available.
 */
using Casino;
using UnityEngine;
using UnityEngine.UI;

public class RoomCashEntity:MonoBehaviour
{
    public Text txtRoomCash;
    public Image imgCurrency;
    public Image imgActive;
    public string roomId;
    public Button button;

    /// <summary>
    /// Any currencyCode other than "gold" falls back to the chip sprites, and isAvailable only
    /// chooses between the normal and "_disable" variants. Sprites are loaded from Resources on
    /// every call.
    /// </summary>
    public void Set(string currencyCode,double cash,bool isAvailable)
    {
        if (currencyCode == "gold")
        {
            button.GetComponentInChildren<Image>().sprite = isAvailable ? Resources.Load<Sprite>("Sprites/Background/table_gold") : Resources.Load<Sprite>("Sprites/Background/table_gold_disable");
        }
        else
        {
            button.GetComponentInChildren<Image>().sprite = isAvailable ? Resources.Load<Sprite>("Sprites/Background/table_chip") : Resources.Load<Sprite>("Sprites/Background/table_chip_disable");
        }

        txtRoomCash.text = Commons.GetFriendlyNumber(cash);

    }
}
