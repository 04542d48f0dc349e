// Stand-in for the Google Analytics plug-in's GoogleAnalyticsV3 component: logs session start/stop.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession()
    {
        Debug.Log("[Analytics] session started");
    }

    public void StopSession()
    {
        Debug.Log("[Analytics] session stopped");
    }
}
