/*
 * Gives four device categories fixed integer values from 0 to 3.
 */
using UnityEngine;

namespace CHModel
{
    enum CHDevice
    {
        iPhone = 0,
        iPad = 1,
        iPhoneX = 2,
        Others = 3,
    }
}
