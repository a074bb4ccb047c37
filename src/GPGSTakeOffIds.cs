/*
 * Static class holding one compile-time string constant for an achievement identifier.
 */
using UnityEngine;

public static class GPGSTakeOffIds
{
    public const string achievement_tagle = "ACHIEVEMENT_ID_PLACEHOLDER";
}
