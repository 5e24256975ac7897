/*
 * Replaces the level-select image for a level. StartInstantiation looks up the widget prefab for
 * the level name, deletes every current child, then creates the new widget.
 */
using UnityEngine;

public class LevelSelectImageInstantiator : InstantiableUIWidgetInstantiator
{
    /// <summary>
    /// Empty override without a base call, so the base Start logic does not run; widgets appear
    /// only through StartInstantiation.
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
        // The prefab is chosen first, the old children are then removed, and only then is the new
        // widget created.
        UIWidget = LevelBasedImagesWidget.GetLevelSelectImageUIWidgetForLevelName(levelName);
        RemovOld();
        Instantiate();
    }
}
