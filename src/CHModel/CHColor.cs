/*
 * Lists light colours; Template and Blue both use the blue sprites.
 */
using UnityEngine;

namespace CHModel
{
    public enum CHColor
    {
        Template,
        Blue,
        Green,
        Orange,
        Pink,
        Purple
    }
}
