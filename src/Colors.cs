/*
 * Maps each RabbitColors value to a fixed Unity Color; GetColor looks the value up and throws
 * KeyNotFoundException for a value not in the table.
 */
using System.Collections.Generic;
using UnityEngine;

public class Colors
{
    /// <summary>
    /// Channels are written as 0-255 values divided by 255 to reach Unity's 0-1 range, so Yellow
    /// gets 204/255 = 0.8 green; entries with three arguments get alpha 1.
    /// </summary>
    private static Dictionary<RabbitColors, Color> strings = new Dictionary<RabbitColors, Color>()
    {
        {RabbitColors.Yellow, new Color(255f/255f,204f/255f,0f/255f) },
        {RabbitColors.White, new Color(255f/255f,255f/255f,255f/255f) },
        {RabbitColors.Blue, new Color(0f/255f,200f/255f,255f/255f) },
        {RabbitColors.Orange, new Color(255f/255f,122f/255f,0f/255f) },
        {RabbitColors.Red, new Color(255f/255f,0f/255f,0f/255f) },
        {RabbitColors.Black, new Color(0f/255f,0f/255f,0f/255f) },
        {RabbitColors.Grey, new Color(33f/255f,33f/255f,33f/255f) },
        {RabbitColors.Transparent, new Color(0f/255f,0f/255f,0f/255f,0f/255f) },
        {RabbitColors.TransparentWhite, new Color(1f,1f,1f,0.5f) },
        {RabbitColors.Purple, new Color(155f/255f,0f/255f,255f/255f,255f/255f) },
        {RabbitColors.Grey137, new Color(137f/255f,137f/255f,137f/255f,255f/255f) },
        { RabbitColors.PurpleTweaked, new Color(197f/255f, 0f/255f, 159f/255f, 255f/255f) }
    };

    public static Color GetColor(RabbitColors name)
    {
        return strings[name];
    }
}
