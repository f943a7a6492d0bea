/*
 * One news row that keeps the full description string apart from its displayed texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsEntity : MonoBehaviour
{

    public Text txtTitle;
    public Text txtDes;
    public Text txtCreatedTime;
    public Image imgUnderLine;
    /// <summary>
    /// Plain string, not a Text, so the full content can be kept separately from the displayed
    /// summary.
    /// </summary>
    public string description;
    public Button button;
}
