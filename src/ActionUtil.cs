/*
 * Converts recorded event lists to a compact Base64 string and back. EncodeForNetwork groups
 * player samples into key frames, storing non-airborne samples as small integer offsets from their
 * key frame. It copies sound and control events into byte-coded frames and writes everything with
 * Serialize. DecodeFromNetwork reverses this: Base64 to bytes, then Deserialize into frames with
 * each count checked against the bytes left, then expansion back into event lists. Player state
 * and facing share one byte: the state times two, plus one when facing left.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.IO;

public class ActionUtil
{
    //serialization binary
    public static void Serialize(MemoryStream stream, ActionCombinedFrames events)
    {
        BinaryWriter writer = new BinaryWriter(stream);

        //kf
        writer.Write(events.kfs.Length);

        foreach (ActionKeyFrame kf in events.kfs)
        {
            writer.Write(kf.x);
            writer.Write(kf.y);
            writer.Write(kf.vx);
            writer.Write(kf.vy);
            writer.Write(kf.t);
            writer.Write(kf.s);

            writer.Write(kf.xs.Length);
            foreach (short xs in kf.xs)
            {
                writer.Write(xs);
            }
            writer.Write(kf.ys.Length);
            foreach (short ys in kf.ys)
            {
                writer.Write(ys);
            }
            writer.Write(kf.ts.Length);
            foreach (ushort ts in kf.ts)
            {
                writer.Write(ts);
            }
            writer.Write(kf.ss.Length);
            foreach (byte ss in kf.ss)
            {
                writer.Write(ss);
            }
        }

        //sf
        writer.Write(events.sfs.Length);
        foreach (ActionSoundFrame sf in events.sfs)
        {
            writer.Write(sf.t);
            writer.Write(sf.s);
        }
        //c
        writer.Write(events.cfs.Length);
        foreach (ActionControlFrame cf in events.cfs)
        {
            writer.Write(cf.t);
            writer.Write(cf.p);
            // x and y follow only when p is set, so a control record takes 6 bytes without a
            // position and 14 with one.
            if (cf.p)
            {
                writer.Write(cf.x);
                writer.Write(cf.y);
            }
            writer.Write(cf.s);
        }
    }

    public static ActionCombinedFrames Deserialize(MemoryStream stream)
    {
        BinaryReader reader = new BinaryReader(stream);

        ActionCombinedFrames outFrames = new ActionCombinedFrames();
        //kf
        ActionKeyFrame[] kfs = new ActionKeyFrame[ReadCount(reader, 37)];
        for (int i = 0; i < kfs.Length; i++)
        {
            kfs[i].x = reader.ReadSingle();
            kfs[i].y = reader.ReadSingle();
            kfs[i].vx = reader.ReadSingle();
            kfs[i].vy = reader.ReadSingle();
            kfs[i].t = reader.ReadSingle();
            kfs[i].s = reader.ReadByte();

            kfs[i].xs = new short[ReadCount(reader, 2)];
            for (int j = 0; j < kfs[i].xs.Length; j++)
            {
                kfs[i].xs[j] = reader.ReadInt16();
            }
            kfs[i].ys = new short[ReadCount(reader, 2)];
            for (int j = 0; j < kfs[i].ys.Length; j++)
            {
                kfs[i].ys[j] = reader.ReadInt16();
            }
            kfs[i].ts = new ushort[ReadCount(reader, 2)];
            for (int j = 0; j < kfs[i].ts.Length; j++)
            {
                kfs[i].ts[j] = reader.ReadUInt16();
            }
            kfs[i].ss = new byte[ReadCount(reader, 1)];
            for (int j = 0; j < kfs[i].ss.Length; j++)
            {
                kfs[i].ss[j] = reader.ReadByte();
            }
            // The four offset arrays are indexed together when decoding, so differing lengths are
            // rejected here.
            if (kfs[i].ys.Length != kfs[i].xs.Length || kfs[i].ts.Length != kfs[i].xs.Length || kfs[i].ss.Length != kfs[i].xs.Length)
            {
                throw new FormatException("Key frame arrays in replay data differ in length.");
            }
            
        }
        outFrames.kfs = kfs;
        //sf
        ActionSoundFrame[] sfs = new ActionSoundFrame[ReadCount(reader, 5)];
        for (int i = 0; i < sfs.Length; i++)
        {
            sfs[i].t = reader.ReadSingle();
            sfs[i].s = reader.ReadByte();
        }
        outFrames.sfs = sfs;

        //c
        ActionControlFrame[] cfs = new ActionControlFrame[ReadCount(reader, 6)];
        for (int i = 0; i < cfs.Length; i++)
        {
            cfs[i].t = reader.ReadSingle();
            cfs[i].p = reader.ReadBoolean();
            if (cfs[i].p)
            {
                cfs[i].x = reader.ReadSingle();
                cfs[i].y = reader.ReadSingle();
            }
            cfs[i].s = reader.ReadByte();
        }
        outFrames.cfs = cfs;

        return outFrames;
    }

    /// <summary>
    /// Reads an int32 count and rejects it when it is negative or when count times the minimum
    /// element size exceeds the bytes left in the stream. For example, 10 key frames need at least
    /// 370 remaining bytes. This keeps array sizes within what the input can supply.
    /// </summary>
    private static int ReadCount(BinaryReader reader, int minElementSize)
    {
        int count = reader.ReadInt32();
        long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
        if (count < 0 || (long)count * minElementSize > remaining)
        {
            throw new FormatException("Invalid element count in replay data.");
        }
        return count;
    }

    /// <summary>
    /// Copies the full sample including velocity. The state byte packs state and facing: state 3
    /// facing right gives 6, and facing left gives 7.
    /// </summary>
    static ActionKeyFrame SetKF(ActionPEvent ev)
    {
        ActionKeyFrame outKf;
        outKf = new ActionKeyFrame();
        outKf.x = ev.x;
        outKf.y = ev.y;
        outKf.vx = ev.vx;
        outKf.vy = ev.vy;
        outKf.t = ev.t; 
        if(ev.r)
        {
            outKf.s = System.Convert.ToByte((int)ev.s *2);
        }
        else
        {
            outKf.s = System.Convert.ToByte((int)ev.s * 2 + 1);
        }

        return outKf;
    }

    /// <summary>
    /// Returns an empty string when there are no player samples, even if sound or control events
    /// exist.
    /// </summary>
    public static string EncodeForNetwork(ActionCombinedEvents eventLists)
    {
        ActionPEvent ev, currentEv;
        ActionKeyFrame currentKF;
        ActionSoundFrame currentSF;
        ActionControlFrame currentCF;
        List<ActionSoundFrame> sfs = new List<ActionSoundFrame>();
        List<ActionKeyFrame> kfs = new List<ActionKeyFrame>();
        List<ActionControlFrame> cfs = new List<ActionControlFrame>();
        List<short> currentKFXs = new List<short>();
        List<short> currentKFYs = new List<short>();
        List<ushort> currentKFTs = new List<ushort>();
        List<byte> currentKFSs= new List<byte>();

        //split by key frames
        if (eventLists.pEvents.Count > 0)
        {
            currentKF = SetKF(eventLists.pEvents[0]);

            for (int i = 1; i < eventLists.pEvents.Count; i++)
            {
                currentEv = eventLists.pEvents[i];
                ev = eventLists.pEvents[i - 1];
                // A new key frame starts whenever this sample or the previous one is FLY or
                // WALL_JUMPING. Airborne stretches therefore become one full key frame per sample,
                // with velocity, while runs of other states collapse into offsets from a single
                // key frame.
                if ((currentEv.s == PLAYERSTATE.FLY) || (currentEv.s == PLAYERSTATE.WALL_JUMPING) || (ev.s == PLAYERSTATE.FLY) || (ev.s == PLAYERSTATE.WALL_JUMPING))
                {
                    //update and store the key frame
                    currentKF.xs = currentKFXs.ToArray();
                    currentKF.ys = currentKFYs.ToArray();
                    currentKF.ts = currentKFTs.ToArray();
                    currentKF.ss = currentKFSs.ToArray();
                    kfs.Add(currentKF);
                    //create the new kf
                    currentKF = SetKF(currentEv);
                    //clear current lists for the new key frame
                    currentKFXs.Clear();
                    currentKFYs.Clear();
                    currentKFTs.Clear();
                    currentKFSs.Clear();
                }
                else
                {
                    // Offsets are in hundredths: an x of 1.234 units from the key frame becomes
                    // 123 and decodes as 1.23. Convert.ToInt16 throws OverflowException beyond
                    // 32767 hundredths either way. ToUInt16 throws the same for a negative time
                    // offset or one over 655.35 seconds. Velocities of these samples are not kept.
                    currentKFXs.Add(System.Convert.ToInt16(Mathf.RoundToInt((currentEv.x - currentKF.x) * 100f)));
                    currentKFYs.Add(System.Convert.ToInt16(Mathf.RoundToInt((currentEv.y - currentKF.y) * 100f)));
                    currentKFTs.Add(System.Convert.ToUInt16(Mathf.RoundToInt((currentEv.t - currentKF.t) * 100f)));
                    if (currentEv.r)
                    {
                        currentKFSs.Add(System.Convert.ToByte((int)currentEv.s * 2));
                    }
                    else
                    {
                        currentKFSs.Add(System.Convert.ToByte((int)currentEv.s * 2 + 1));
                    }
                }



            }

            //update and store the last key frame
            currentKF.xs = currentKFXs.ToArray();
            currentKF.ys = currentKFYs.ToArray();
            currentKF.ts = currentKFTs.ToArray();
            currentKF.ss = currentKFSs.ToArray();
            kfs.Add(currentKF);

            //sound and control frames
            foreach (ActionSEvent ev2 in eventLists.sEvents)
            {
                // currentSF is a value-type local reused on each pass; Add stores a copy, so
                // overwriting its fields leaves earlier entries intact.
                currentSF.t = ev2.t;
                currentSF.s = System.Convert.ToByte((int)ev2.s);
                sfs.Add(currentSF);
            }
            foreach (ActionCEvent ev3 in eventLists.cEvents)
            {
                currentCF.t = ev3.t;
                currentCF.p = ev3.p;
                currentCF.x = ev3.x;
                currentCF.y = ev3.y;
                currentCF.s = System.Convert.ToByte((int)ev3.s);
                cfs.Add(currentCF);
            }

            //serialization binary
            ActionCombinedFrames outEvents = new ActionCombinedFrames();
            outEvents.kfs = kfs.ToArray();
            outEvents.sfs = sfs.ToArray();
            outEvents.cfs = cfs.ToArray();

            using (MemoryStream stream = new MemoryStream())
            {
                Serialize(stream, outEvents);
                string t = System.Convert.ToBase64String(stream.ToArray());
                // Logs the encoded length in characters divided by 1024.
                UnityEngine.Debug.Log(t.Length / 1024f);
                return t;
                
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// A null or empty string yields an ActionCombinedEvents whose lists stay null. Otherwise
    /// FromBase64String throws FormatException on malformed text, and Deserialize throws on
    /// inconsistent counts.
    /// </summary>
    public static ActionCombinedEvents DecodeFromNetwork(string actions)
    {
        ActionCombinedEvents outEvents = new ActionCombinedEvents();
        if (!string.IsNullOrEmpty(actions))
        {
            byte[] t = System.Convert.FromBase64String(actions);
            ActionCombinedFrames eventFrames;
            //deserialization binary
            using (MemoryStream stream = new MemoryStream(t))
            {
                eventFrames = Deserialize(stream);
            }

            //convert group
            List<ActionPEvent> pEvents = new List<ActionPEvent>();
            foreach (ActionKeyFrame kf in eventFrames.kfs)
            {
                ActionPEvent ev;

                ev = new ActionPEvent();
                ev.x = kf.x;
                ev.y = kf.y;
                ev.vx = kf.vx;
                ev.vy = kf.vy;
                ev.t = kf.t;
                byte b = kf.s;
                // An even byte means facing right. For example, 7 is odd, so it decodes as facing
                // left with state (7-1)/2 = 3.
                if (b % 2 == 0)
                {
                    ev.r = true;
                    ev.s = (PLAYERSTATE)(b/2);
                }
                else
                {
                    ev.r = false;
                    ev.s = (PLAYERSTATE)((b - 1) / 2);
                }

                pEvents.Add(ev);

                // Offset samples rebuild absolute position and time from their key frame; their vx
                // and vy stay zero, because only key frames carry velocity.
                for (int i = 0; i < kf.xs.Length; i++)
                {
                    ev = new ActionPEvent();
                    ev.x = kf.xs[i] / 100f + kf.x;
                    ev.y = kf.ys[i] / 100f + kf.y;
                    ev.t = kf.ts[i] / 100f + kf.t;
                    b = kf.ss[i];
                    if (b % 2 == 0)
                    {
                        ev.r = true;
                        ev.s = (PLAYERSTATE)(b/2);
                    }
                    else
                    {
                        ev.r = false;
                        ev.s = (PLAYERSTATE)((b - 1) / 2);
                    }

                    pEvents.Add(ev);
                }
            }
            outEvents.pEvents = pEvents;

            List<ActionSEvent> sEvents = new List<ActionSEvent>();
            ActionSEvent sev;
            foreach (ActionSoundFrame sf in eventFrames.sfs)
            {
                sev = new ActionSEvent();
                sev.t = sf.t;
                sev.s = (ACTIONSOUNDSTATE)sf.s;
                sEvents.Add(sev);
            }
            outEvents.sEvents = sEvents;

            List<ActionCEvent> cEvents = new List<ActionCEvent>();
            ActionCEvent cev;
            // When p is false, Deserialize never read x and y, so they come out as zero.
            foreach (ActionControlFrame sf in eventFrames.cfs)
            {
                cev = new ActionCEvent();
                cev.t = sf.t;
                cev.p = sf.p;
                cev.x = sf.x;
                cev.y = sf.y;
                cev.s = (ACTIONCONTROLSTATE)sf.s;
                cEvents.Add(cev);
            }
            outEvents.cEvents = cEvents;

        }
        return outEvents;
    }
}
