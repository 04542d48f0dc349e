/*
 * Holds a guide entry's top flag, flower kind and world position as one value, copied on each
 * assignment.
 */
using UnityEngine;

public struct GuideInfo
{
    public bool isTop;

    public int flowerKind;

    public Vector3 position;

    public GuideInfo(bool tmpIsTop, int tmpFlowerKind, Vector3 tmpPosition)
    {
        isTop = tmpIsTop;
        flowerKind = tmpFlowerKind;
        position = tmpPosition;
    }
}
