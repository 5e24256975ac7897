/*
 * Each frame sets the local scale to the inverse of the root canvas scale factor on the enabled
 * axes, so a factor of 2 gives a scale of 0.5.
 */
using UnityEngine;

public class PixelPerfectScale : MonoBehaviour
{
    public bool xScale = true, yScale = true;

    private void Update()
    {
        float factor = SceneSingletonBase<UIRoot>.Instance.myCanvas.scaleFactor;
        float factorX = 1f, factorY = 1f;
        if (xScale)
        {
            factorX = 1f / factor;
        }
        if (yScale)
        {
            factorY = 1f / factor;
        }
        transform.localScale = new Vector3(factorX, factorY, 1f);
    }
}
