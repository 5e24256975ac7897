/*
 * Works like UsableActivator, but when rewindOnUse is set it first rewinds every DOTweenPath in
 * the inherited componentList and on the gameObjects entries. Each Use therefore replays those
 * paths from their start.
 */
using UnityEngine;

public class UsableActivatorDoTweenPath : UsableActivator
{
    public bool rewindOnUse = true;

    public override bool Use(GameObject caller)
    {
        if (rewindOnUse)
        {
            foreach (var component in componentList)
            {
                if(component is DG.Tweening.DOTweenPath)
                {
                    (component as DG.Tweening.DOTweenPath).DORewind();
                }
            }

            // This loop variable hides the component's own gameObject property inside the loop.
            foreach (var gameObject in gameObjects)
            {
                if (gameObject.GetComponent<DG.Tweening.DOTweenPath>() != null)
                {
                    gameObject.GetComponent<DG.Tweening.DOTweenPath>().DORewind();
                }
            }
        }

        All(activate);
        return true;
    }
}
