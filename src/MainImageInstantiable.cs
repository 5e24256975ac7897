/*
 * Main-menu image widget. When attached it stores its instantiator and activates itself; Register
 * gives its GameObject and levelName to LevelBasedImagesWidget.
 */
using UnityEngine;

public class MainImageInstantiable : InstantiableUIWidget
{
    /// <summary>
    /// Hidden from the inspector, so it must be set from code before Register is called.
    /// </summary>
    [HideInInspector]
    public string levelName;

    /// <summary>
    /// The param argument is ignored.
    /// </summary>
    public override void SetInstantiator(InstantiableUIWidgetInstantiator inst, object param = null)
    {
        instantiator = inst;
        gameObject.SetActive(true);
    }

    public void Register()
    {
        LevelBasedImagesWidget.RegisterMainImageUIWidget(gameObject, levelName);
    }

}
