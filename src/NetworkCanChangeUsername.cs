/*
 * Serializable pair of a canChange flag and an int time.
 */
using System;

[Serializable]
public class NetworkCanChangeUsername
{
    public bool canChange;
    public int time;

    public NetworkCanChangeUsername()
    {
    }
}
