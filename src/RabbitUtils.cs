using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers and extension methods.
/// </summary>
public static class RabbitUtils
{
    /// <summary>
    /// Destroys every child of parent except keep (which may be null).
    /// </summary>
    public static void DeleteAllChildren(GameObject parent, GameObject keep = null)
    {
        List<GameObject> children = new List<GameObject>();
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            children.Add(parent.transform.GetChild(i).gameObject);
        }
        foreach (GameObject child in children)
        {
            if (child != keep)
            {
                UnityEngine.Object.Destroy(child);
            }
        }
    }

    /// <summary>
    /// Formats seconds as minutes:seconds.fraction with the given digit counts; e.g. 93.7 with
    /// (2, 2, 3) gives "01:33.700". The fraction is left out when fractionDigits is 0.
    /// </summary>
    public static string FormatTime(this float time, int minuteDigits, int secondDigits, int fractionDigits)
    {
        long scale = (long)Math.Pow(10, fractionDigits);
        long total = (long)Math.Round(time * scale);
        long fraction = total % scale;
        long seconds = total / scale % 60;
        long minutes = total / scale / 60;
        string text = minutes.ToString(new string('0', minuteDigits)) + ":" + seconds.ToString(new string('0', secondDigits));
        if (fractionDigits > 0)
        {
            text += "." + fraction.ToString(new string('0', fractionDigits));
        }
        return text;
    }

    /// <summary>
    /// 1 gives "1st", 2 "2nd", 3 "3rd", 11 to 13 "11th" to "13th", 22 "22nd".
    /// </summary>
    public static string GetOrdinalString(this int number)
    {
        int lastTwo = number % 100;
        if (lastTwo >= 11 && lastTwo <= 13)
        {
            return number + "th";
        }
        switch (number % 10)
        {
            case 1: return number + "st";
            case 2: return number + "nd";
            case 3: return number + "rd";
            default: return number + "th";
        }
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// Searches all descendants breadth first and returns the first one with the name, or null.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(parent);
        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            for (int i = 0; i < current.childCount; i++)
            {
                Transform child = current.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }

    public static void SetZ(this Transform transform, float z)
    {
        Vector3 position = transform.position;
        position.z = z;
        transform.position = position;
    }

    public static RectTransform GetRT(this GameObject gameObject)
    {
        return gameObject.GetComponent<RectTransform>();
    }

    public static void SetAlpha(this Image image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    /// <summary>
    /// Replaces the characters that are not allowed in file names with '_'.
    /// </summary>
    public static string GetSafeFilename(string filename)
    {
        return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
    }

    public static bool IsOnIPad()
    {
        return SystemInfo.deviceModel.Contains("iPad");
    }

    /// <summary>
    /// Waits timer.duration seconds of game time, counting only the frames in which timer.isActive
    /// is true.
    /// </summary>
    public static IEnumerator PauseFor(CoroutineTimerParam timer)
    {
        float elapsed = 0f;
        while (elapsed < timer.duration)
        {
            yield return null;
            if (timer.isActive)
            {
                elapsed += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// A level's replay is free to watch once it has been unlocked on the server.
    /// </summary>
    public static bool ShouldEnableReplay(LevelDataEntry level)
    {
        StateLevelPlay levelPlay = SingletonBase<AppStateManager>.Instance.GetLevelPlayList().GetLevelPlayByName(level.levelName);
        return levelPlay != null && levelPlay.replayUnlocked;
    }

    /// <summary>
    /// Seconds until the next full UTC hour that is one of hours.
    /// </summary>
    public static float TimeTillNextUTCHour(int[] hours)
    {
        DateTime now = DateTime.UtcNow;
        float best = float.MaxValue;
        foreach (int hour in hours)
        {
            DateTime next = now.Date.AddHours(hour);
            if (next <= now)
            {
                next = next.AddDays(1);
            }
            best = Mathf.Min(best, (float)(next - now).TotalSeconds);
        }
        return best;
    }

    public static float TimeTillUTCMidnight()
    {
        DateTime now = DateTime.UtcNow;
        return (float)(now.Date.AddDays(1) - now).TotalSeconds;
    }
}
