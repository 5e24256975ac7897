/*
 * Base behaviour for achievements whose state is stored in PlayerPrefs under prefsPrefix plus iD.
 * Status 0 means not done, 1 means completed but still buffered, and 2 means fully done.
 * Subclasses set iD in Init and then use one of two completion paths. The buffered path stores 1
 * and logs; AchievementsManager later calls CompleteBufferedAchievement, which runs the child
 * IAction components, stores 2 and sends the UI overlay event. The immediate path does all of this
 * at once. Completed() needs both steps, so a buffered achievement is not counted until it is
 * flushed.
 */
using UnityEngine;

public class AchievementBase : MonoBehaviour
{

    protected static string prefsPrefix = "AchievementBuffer.";
    /// <summary>
    /// PlayerPrefs key suffix; it stays empty until a subclass's Init assigns it.
    /// </summary>
    protected string iD = string.Empty;
    /// <summary>
    /// Set as soon as either completion path starts, and it makes both paths return early on a
    /// second call.
    /// </summary>
    protected bool completed;
    /// <summary>
    /// Set only when status 2 is reached, and Completed() needs it as well as completed.
    /// </summary>
    protected bool bufferDone;
    public AchievementRarity rarity;
    public AchievementCategory category;
    [TextArea]
    public string title;
    [TextArea]
    public string subTitle;
    [TextArea]
    public string preCompleted;
    [TextArea]
    public string description;


    public virtual void Init()
    {
        CheckIfCompleted();
    }

    protected virtual void CheckIfCompleted(bool showNotificationIfCompleted = false)
    {
        // Only a stored 2 restores state here. A stored 1 is left for CompleteBufferedAchievement,
        // which the manager calls at startup and when a level ends.
        if (PlayerPrefs.GetInt(prefsPrefix + iD, 0) == 2)
        {
            completed = true;
            bufferDone = true;
            AchievementsManager.Instance.UpdateCount();
        }
    }

    protected virtual void CompleteTheAchievementBuffered()
    {
        if (completed)
        {
            return;
        }
        // Storing 1 keeps the pending completion across a restart, so the startup flush can still
        // finish it.
        PlayerPrefs.SetInt(prefsPrefix + iD, 1);
        PlayerPrefs.Save();
        completed = true;
        AchievementsManager.Instance.UpdateCount();

        ShowCompletedMessage();
    }

    protected virtual void CompleteTheAchievementImmediate()
    {
        if (completed)
        {
            return;
        }
        completed = true;
        ShowCompletedMessage();
        ShowMessageAfterBufferFinished();
        DoActions();
        PlayerPrefs.SetInt(prefsPrefix + iD, 2);
        PlayerPrefs.Save();
        bufferDone = true;
        AchievementsManager.Instance.UpdateCount();

        UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowAchievementCompleted, new AchievementOverlayParam()
        {
            achievement = this
        }));
    }

    public void CompleteBufferedAchievement()
    {
        // With no stored value this reads 0, so nothing happens unless the status is exactly 1.
        int status = PlayerPrefs.GetInt(prefsPrefix + iD);
        if (status == 1)
        {
            ShowMessageAfterBufferFinished();
            DoActions();
            PlayerPrefs.SetInt(prefsPrefix + iD, 2);
            PlayerPrefs.Save();
            completed = true;
            bufferDone = true;
            AchievementsManager.Instance.UpdateCount();
            UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowAchievementCompleted, new AchievementOverlayParam()
            {
                achievement = this
            }));
        }
    }

    void DoActions()
    {
        // Runs each IAction found on this GameObject or its children, passing this GameObject.
        var actions = GetComponentsInChildren<IAction>();
        foreach (var action in actions)
        {
            action.Do(this.gameObject);
        }
    }

    protected virtual void ShowMessageAfterBufferFinished()
    {
        Debug.LogWarning("+Buffered completed - " + iD);
    }

    protected virtual void ShowCompletedMessage()
    {
        Debug.LogWarning("+Achievement buffered - " + iD);
    }

    public virtual void LevelEvent(object sender, LevelEvent e)
    {
    }

    public virtual void PlayerEvent(object sender, PlayerEvent e)
    {
    }

    public virtual void GameEventRecieved(object sender, GameEvent e)
    {
    }

    public virtual bool Completed()
    {
        return completed && bufferDone;
    }

    public virtual void ResetProgress()
    {
        completed = false;
        bufferDone = false;
        // Stores 0 rather than deleting the key; CheckIfCompleted treats both the same.
        PlayerPrefs.SetInt(prefsPrefix + iD, 0);
    }

    public string GetTitle()
    {
        return title;
    }

    public string GetSubTitle()
    {
        return subTitle;
    }

    public string GetDescription()
    {
        return description;
    }

    public AchievementRarity GetRarity()
    {
        return rarity;
    }

    public AchievementCategory GetCategory()
    {
        return category;
    }

    public string GetPreCompleted()
    {
        return preCompleted;
    }
    
}
