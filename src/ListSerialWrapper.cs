/*
 * Copies a list of player events into an array field and back into a fresh list.
 */
using System.Collections.Generic;

public class ListSerialWrapper
{
    public PlayerEvent[] actions;
    public ListSerialWrapper(List<PlayerEvent> list)
    {
        actions = list.ToArray();
    }

    public List<PlayerEvent> GetList()
    {
        return new List<PlayerEvent>(actions);
    }
}
