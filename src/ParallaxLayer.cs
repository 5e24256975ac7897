using System;
using UnityEngine;

/// <summary>
/// One layer of a parallax background and how strongly it follows the camera on each axis.
/// </summary>
[Serializable]
public class ParallaxLayer
{
    public Transform transf;
    public float scaleX;
    public float scaleY;
}
