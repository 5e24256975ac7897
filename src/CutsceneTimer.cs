/*
 * Shows a countdown of timerDuration seconds on a Text. When it ends, it selects choice 2 on the
 * AfterEffects trigger and advances the chain with animatorCaller as the caller.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CutsceneTimer : MonoBehaviour
{
    public Text timerText;
     
    public AfterEffectsTrigger trigger;
    
    public GameObject animatorCaller;
    
    public float timerDuration = 93.7f;

    private void StartTimer()
    {
         StartCoroutine(_Timer());   
    }

    IEnumerator _Timer()
    {
        var stopWatch = new StopWatch(timerDuration);

        while (true)
        {
            // The negated Remaining value is shown each frame, and the loop stops once it is zero
            // or less.
            var rem = -stopWatch.Remaining();

            if (rem <= 0f)
                break;
            
            timerText.text = rem.FormatTime(2, 2, 3);
            
            yield return null;
        }
        // Shows zero after the loop, so the last frame's leftover value is not left on screen.
        timerText.text = 0f.FormatTime(2, 2, 3);
        
        trigger.SetChoice2();
        // If animatorCaller is in choice2List, the chain advances from it; if not, choice2List
        // starts from its first entry.
        trigger.StartNextAnimatorOverrideCaller(animatorCaller);
    }
}
