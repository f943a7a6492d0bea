/*
 * References for one task row: name, description, gold and silver amounts and quantities with
 * their icons, and a button with its title.
 */
using UnityEngine;
using UnityEngine.UI;

public class NhiemVuEntity : MonoBehaviour {

    public Text txtName;
    public Text txtDes;
    public Text txtGoldAmt;
    public Text txtSilverAmt;
    public Text txtGoldQuantity;
    public Text txtSilverQuantity;
    public Text txtButtonTitle;
    public Image imgGoldIcon;
    public Image imgSilverIcon;
    public Button button;
    public Image imgIcon;

}
