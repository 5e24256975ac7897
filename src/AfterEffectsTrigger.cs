/*
 * Forwards calls to the scene's AfterEffects, which it looks up with FindObjectOfType on every
 * call. It reports this GameObject, or a given one, as the animator that finished, or it selects
 * choice 1 or 2. If no AfterEffects exists in the scene, each call throws.
 */
using UnityEngine;
using UnityEngine.Events; 

public class AfterEffectsTrigger : MonoBehaviour
{
    public void StartNextAnimator()
    {
        FindObjectOfType<AfterEffects>().StartNextAnimator(gameObject);
    }
    
    public void StartNextAnimatorOverrideCaller(GameObject caller)
    {
        FindObjectOfType<AfterEffects>().StartNextAnimator(caller);
    }
    
    public void SetChoice1()
    {
        SetChoice(1);
    }
    
    public void SetChoice2()
    {
        SetChoice(2);
    }

    void SetChoice(int choice)
    {
        FindObjectOfType<AfterEffects>().SetChoice(choice);
    }
}
