using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers the main menu's level images, and the default one, for lookup by level name.
/// </summary>
public class MainImagesWidget : LevelBasedImagesWidget
{
    public List<GameObject> mainImages = new List<GameObject>();
    public GameObject defaultMainImageObject;

    public void Init()
    {
        LevelBasedImagesWidget.defaultMainImage = new ImageHolder(defaultMainImageObject, string.Empty);
        foreach (GameObject o in mainImages)
        {
            o.GetComponent<MainImageInstantiable>().Register();
        }
    }
}
