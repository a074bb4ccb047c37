/*
 * Uses all of WorldMapLevelPopup's behaviour unchanged and adds no members of its own.
 */
using UnityEngine;

public class WorldMapChallengePopup : WorldMapLevelPopup {

}
