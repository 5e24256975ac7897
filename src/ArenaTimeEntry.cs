/*
 * Shows a time and its difference from a second time on a UI entry, optionally with a player name,
 * and can recolor its parts. The setters store values and redraw at once, while Start, OnEnable
 * and Show redraw the stored values whenever the entry becomes active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ArenaTimeEntry : MonoBehaviour
{
    public TimeText fullText;
    public TimeText diffText;
    public bool hasPlayerName;
    public Text nameText;
    public TextMeshProUGUI nameTMP;

    public bool canModifyColor;
    public List<ColorSwitcher> colors;

    private float time;
    private float toDiffTime = .0001f;
    private string playerName = string.Empty;

    void Start()
    {
        Draw();
    }

    void OnEnable()
    {
        Draw();
    }

    public void SetTimesWithPlayer(float inTime, float inDiffTime, string name)
    {
        // The name is stored before SetTimes because SetTimes draws immediately.
        playerName = name;
        SetTimes(inTime, inDiffTime);
    }

    public void SetTimes(float inTime, float inDiffTIme)
    {
        time = inTime;
        toDiffTime = inDiffTIme;
        Draw();
    }

    void Draw()
    {
        fullText.SetTime(time);
        diffText.SetTimes(time, toDiffTime);
        // Either name component may be unassigned; each assigned one gets the name.
        if (hasPlayerName)
        {
            if(nameText != null)
                nameText.text = playerName;
            if(nameTMP != null)
                nameTMP.text = playerName;
        }
    }

    public void SetColor(RabbitColors color)
    {
        // Color requests are ignored unless recoloring is enabled and a list is assigned.
        if (canModifyColor && colors != null)
        {
            foreach (var colorSwitcher in colors)
            {
                colorSwitcher.SetColor(color);
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // When the object was inactive, SetActive(true) already runs OnEnable, so Draw runs twice
        // here.
        Draw();
    }
}
