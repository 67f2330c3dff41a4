/*
 * Names the three game phases; lights only toggle during InProgress.
 */
using UnityEngine;

namespace CHController
{
    public enum CHGameState
    {
        GameStart,
        InProgress,
        GameOver
    }
}
