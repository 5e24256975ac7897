/*
 * Plain data holders for a recorded run: player samples, sound cues and control actions, each
 * stamped with a time t. ActionCombinedEvents groups the three event lists that ActionReplayer
 * plays back. ActionCombinedFrames holds the compact frame arrays that ActionUtil writes to and
 * reads from binary.
 */
using System.Collections.Generic;

public class ActionCombinedEvents
{
    public List<ActionPEvent> pEvents;
    public List<ActionSEvent> sEvents;
    public List<ActionCEvent> cEvents;

    /// <summary>
    /// Allocates all three lists and returns this, so a fresh instance can be built and filled in
    /// one expression; a plain new leaves every list null.
    /// </summary>
    public ActionCombinedEvents InitEmptyValues()
    {
        pEvents = new List<ActionPEvent>();
        sEvents = new List<ActionSEvent>();
        cEvents = new List<ActionCEvent>();

        return this;
    }
}
public class ActionCombinedFrames
{
    public ActionKeyFrame[] kfs;
    public ActionSoundFrame[] sfs;
    public ActionControlFrame[] cfs;
}

public class ActionPEvent
{
    public float x;
    public float y;
    public float vx;
    public float vy;
    public float t;
    public bool r;
    public PLAYERSTATE s;

    public ActionPEvent(float inX, float inY, float inVx, float inVy, float inT, PLAYERSTATE inS, bool inR)
    {
        x = inX; y = inY; vx = inVx; vy = inVy; t = inT; s = inS; r = inR;
    }
    public ActionPEvent() { }
}

public class ActionSEvent
{
    public float t;
    public ACTIONSOUNDSTATE s;
    public ActionSEvent(float inT, ACTIONSOUNDSTATE inS)
    {
        t = inT; s = inS;
    }
    public ActionSEvent() { }
}

public class ActionCEvent
{
    public float t;
    public float x;
    public float y;
    /// <summary>
    /// True only when x and y carry a position. ActionUtil writes x and y to the binary stream only
    /// in that case, so they decode as zero otherwise.
    /// </summary>
    public bool p;
    public ACTIONCONTROLSTATE s;


    public ActionCEvent(float inT, ACTIONCONTROLSTATE inS)
    {
        t = inT; s = inS; x = 0; y = 0;
        p = false;
    }

    public ActionCEvent(float inT, float inX,float inY, ACTIONCONTROLSTATE inS)
    {
        t = inT; x = inX; y =inY; s = inS; p = true;
    }
    public ActionCEvent() { }
}
