// Stand-in for the UniShare plug-in's component: logs the share request instead of sharing.
using UnityEngine;

public class UniShare : MonoBehaviour
{
    public void TakeScreenshotAndShare()
    {
        Debug.Log("[UniShare] screenshot share requested");
    }
}
