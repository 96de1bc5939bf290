/*
 * Clone returns the type argument itself, not object.
 */
using UnityEngine;

public interface ICloneable<buffTier>
{
    buffTier Clone();
}
