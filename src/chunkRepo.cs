/*
 * Holds a hexType array, keeping the passed array reference.
 */
using UnityEngine;

public class chunkRepo
{
    public hexType[] hexes;

    public chunkRepo(hexType[] hexes)
    {
        this.hexes = hexes;
    }
}
