/*
 * Three values, Present, Past and ARTEFACT_INFO, numbered 0 to 2; Present is the default.
 */
using UnityEngine;

public enum LevelTimePeriod
{
    Present,
    Past,
    ARTEFACT_INFO
}
