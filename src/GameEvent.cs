/*
 * Event arguments that pair a GameEvent.Type with an untyped param; the one-argument constructor
 * leaves param null.
 */
using System;

public class GameEvent : EventArgs
{
    public Type type;
    public object param;

    public GameEvent(Type inType)
    {
        type = inType;
    }

    public GameEvent(Type inType, object inParam)
    {
        type = inType;
        param = inParam;
    }

    public enum Type
    {
        AchievementEvent,
        SkinSelected,
        SkinUnlocked
    }
}
