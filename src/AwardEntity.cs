/*
 * Holds an award entry's price text, icon, code, description and button; no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class AwardEntity : MonoBehaviour {
	public Text txtPrice;
	public Image icon;
	public string commodityCode;
	public string description;
	public Button button;
}
