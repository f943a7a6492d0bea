// Stand-in for the Google Analytics V4 Unity plugin: prints what it would log.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogScreen(string title)
    {
        Debug.Log("[analytics] screen " + title);
    }
}
