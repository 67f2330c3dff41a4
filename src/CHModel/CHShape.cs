/*
 * Numbers the three shapes from 1; Circle is also CHLight's fallback sprite name.
 */
using UnityEngine;

namespace CHModel
{
    public enum CHShape
    {
        Circle = 1,
        Square = 2,
        Star = 3
    }
}
