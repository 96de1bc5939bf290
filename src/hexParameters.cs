using UnityEngine;

/// <summary>
/// Class that holds the ID of a hex, the distance estimated to get to a hex, and the actual distance walked to get to a hex
/// </summary>
public class hexParameters
{
    /// <summary>
    /// The ID names the hex, distanceEst is the estimated distance to it, and distanceWalked is the
    /// distance actually walked to reach it.
    /// </summary>
    public int ID;
    public int distanceEst;
    public int distanceWalked;

    public hexParameters(int ID, int distanceEst, int distanceWalked)
    {
        this.ID = ID;
        this.distanceEst = distanceEst;
        this.distanceWalked = distanceWalked;
    }
}
