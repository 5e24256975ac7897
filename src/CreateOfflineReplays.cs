/*
 * Asks RabbitNetworkManager for each level's best games (10 requested), one level at a time, and
 * writes each JSON string to Assets/Resources/OfflineReplays/ under the URL-escaped level name.
 * Progress is added to the top of a debug Text.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CreateOfflineReplays : MonoBehaviour
{
    public Text debug;
    
    /// <summary>
    /// Cleared before each request and set by the callback, so the loop never has two requests
    /// pending at once.
    /// </summary>
    bool canContinue = false;
    
    public void Begin()
    {
        var list = Data.GetLevelDataList();
        StartCoroutine(LoadFromList(list));
    }

    IEnumerator LoadFromList(List<LevelDataEntry> list)
    {
        RabbitNetworkManager n = RabbitNetworkManager.Instance;
        
        foreach (var level in list)
        {
            canContinue = false;
            // New lines are put in front of the old text, so the newest status shows first.
            debug.text = "Waiting for " + level.levelName + "\n" + debug.text;
            RabbitNetworkManager.Instance.GetBestGamesJSON(level.levelName, 10, (err, result) =>
            {
                string json = result as string;
                if (json == null)
                {
                    // A non-string result is not written, so any existing replay file is kept.
                    debug.text = "Failed: " + level.levelName + " " + err + "\n" + debug.text;
                    canContinue = true;
                    return;
                }
                debug.text = "Writing: " + "Assets/Resources/OfflineReplays/" + WWW.EscapeURL(level.levelName)+".json" + "\n" + debug.text;
                // The path is relative and resolved against the process working directory;
                // WriteAllText replaces any existing file of the same name.
                File.WriteAllText("Assets/Resources/OfflineReplays/" + WWW.EscapeURL(level.levelName)+".json", json);
                canContinue = true;
            });
            yield return new WaitUntil(() => canContinue);
        }

        // Printed only after every level's callback has run, whether it succeeded or failed.
        debug.text = "DONE!!!" + "\n" + debug.text;
        yield break;
    }
}
