/*
 * Packs a recorded list of player positions into a Base64 string and back. A 32-bit count comes
 * first, then, for each event, x and y scaled by 100 and rounded into 16-bit integers, followed by
 * t as a 32-bit float. vy is not written, so decoded events have vy 0. Decode replaces the
 * contents of the caller's list with the decoded events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class RecordPositionEvent
{
	public float x;
	public float y;
	public float vy;
	public float t;
	public RecordPositionEvent(float inX, float inY, float inVy, float inT)
	{
		x = inX;
		y = inY;
		vy = inVy;
		t = inT;
	}

	public RecordPositionEvent()
	{
	}

	public void Serialize(BinaryWriter sw)
	{
	    // Fixed-point with two decimals: x 12.345 is written as 1235 and reads back as 12.35.
	    // Values beyond about ±327.67 do not fit an Int16, and Convert.ToInt16 throws
	    // OverflowException.
	    sw.Write(Convert.ToInt16(Mathf.RoundToInt(x*100)));
		sw.Write(Convert.ToInt16(Mathf.RoundToInt(y * 100)));
        sw.Write(t);
	}

	public static RecordPositionEvent Deserialize(BinaryReader sr)
	{
		// Initializer members are assigned in source order, so the reads follow the write order x,
		// y, t.
		RecordPositionEvent recordPositionEvent = new RecordPositionEvent()
		{
			x = sr.ReadInt16()/100f,
            y = sr.ReadInt16()/100f,
			t = sr.ReadSingle()

		};
		return recordPositionEvent;
	}

}

public static class RecordUtils
{
    public static string Encode(List<RecordPositionEvent> posEvents)
    {
        string ret = String.Empty;
        using (var stream = new MemoryStream())
        {
            EncodePosition(stream, posEvents);
            ret = Convert.ToBase64String(stream.ToArray());
        }
        Debug.Log(ret.Length/1024f);
        return ret;
    }

    public static void EncodePosition(MemoryStream stream, List<RecordPositionEvent> posEvents)
    {
        // The writer is left undisposed because disposing it would close the stream that Encode
        // still reads with ToArray.
        var sw = new BinaryWriter(stream);
        // The count tells DecodePosition how many 8-byte records follow.
        sw.Write(posEvents.Count);
        foreach (var posEvent in posEvents)
        {
            posEvent.Serialize(sw);
        }
    }

    public static void Decode(string actions, List<RecordPositionEvent> posEvents)
    {
		// A null or empty string leaves the list untouched; with a null list, the data is still
		// decoded but the result is discarded.
		if(!string.IsNullOrEmpty(actions))
		{
			var bytes = Convert.FromBase64String(actions);
			using (var stream = new MemoryStream(bytes))
			{
				var decoded = DecodePosition(stream);
				if (posEvents != null)
				{
					posEvents.Clear();
					posEvents.AddRange(decoded);
				}
			}
		}
    }

    public static List<RecordPositionEvent> DecodePosition(MemoryStream stream)
    {
		var posEvents = new List<RecordPositionEvent>();
        var sw = new BinaryReader(stream);
        var count = sw.ReadInt32();
        for (int i = 0; i < count; ++i)
        {
            posEvents.Add(RecordPositionEvent.Deserialize(sw));
        }
		return posEvents;
    }
}
