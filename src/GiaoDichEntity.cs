/*
 * Holds Inspector-assigned text, image and button references for one row, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiaoDichEntity : MonoBehaviour {

    public Text txtNo;
    public Text txtAmt;
    public Text txtReason;
    public Text txtDate;
    public Image imgUnderLine;
    public Button button;
}
