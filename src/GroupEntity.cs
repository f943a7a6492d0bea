/*
 * Holds a button, a group id and its name text for one group row.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupEntity : MonoBehaviour {

    public Button button;
    public string groupID;
    public Text groupName;
}
