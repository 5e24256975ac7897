/*
 * Sets the sibling AspectRatioFitter's ratio to the Image sprite's width divided by its height, in
 * Awake and on each Recalculate call; a 200x100 sprite gives 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectValueSetter : MonoBehaviour
{
    void Awake()
    {
        Recalculate();
    }

    public void Recalculate()
    {
        Sprite sprite = GetComponent<Image>().sprite;
        AspectRatioFitter ratioFitter = GetComponent<AspectRatioFitter>();

        if (sprite == null)
        {
            return;
        }

        ratioFitter.aspectRatio = sprite.rect.width / sprite.rect.height;
    }
}
