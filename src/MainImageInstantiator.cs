/*
 * Replaces the main-menu image for a level. StartInstantiation looks up the prefab for the level
 * name, deletes every current child, then creates the new widget.
 */
using UnityEngine;

public class MainImageInstantiator : InstantiableUIWidgetInstantiator
{
    /// <summary>
    /// Empty override without a base call, so nothing is created until StartInstantiation runs.
    /// </summary>
    protected override void Start()
    {
    }

    private void RemovOld()
    {
        RabbitUtils.DeleteAllChildren(gameObject);
    }

    public void StartInstantiation(string levelName)
    {
        UIWidget = LevelBasedImagesWidget.GetMainImageUIWidgetForLevelName(levelName);
        RemovOld();
        Instantiate();
    }
}
