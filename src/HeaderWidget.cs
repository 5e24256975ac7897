/*
 * Fills a panel header with a level's play-list number, its display name and a translated title,
 * and sends "close" to its instantiator when the X is clicked.
 */
using TMPro;
using UnityEngine;

public class HeaderWidget : InstantiableUIWidget
{
    public GameObject levelNumber;
    public GameObject levelName;
    public TranslationText header;
    public string levelNumberFormat = "#{0}";

    public void SetLevel(LevelDataEntry levelEntry)
    {
        // A null entry leaves the previous texts in place.
        if (levelEntry != null) {
            // The number is the level's sequence in the play list, found by levelName and run
            // through levelNumberFormat, so sequence 7 shows as #7.
            levelNumber.GetComponent<TextMeshProUGUI>().text = string.Format(levelNumberFormat, SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(levelEntry.levelName).sequence);
            levelName.GetComponent<TextMeshProUGUI>().text = levelEntry.displayName;
        }
    }

    public void SetHeaderTitle(string key) {
        header.SetTranslationKey(key);
    }

    public void OnXClicked() 
    {
        instantiator.OnAction("close");
    }
}
