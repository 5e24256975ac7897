/*
 * Init sets the inherited default image from defaultInfoImageObject and calls Register on the
 * InfoImageInstantiable of each object in infoImages. Nothing in this class calls Init itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoImagesWidget : LevelBasedImagesWidget
{

    public GameObject defaultInfoImageObject;

    public List<GameObject> infoImages = new List<GameObject>();

    public void Init()
    {
        defaultInfoImage = new ImageHolder(defaultInfoImageObject, string.Empty);
        foreach (var infoImage in infoImages) {
            infoImage.GetComponent<InfoImageInstantiable>().Register();
        }
    }
}
