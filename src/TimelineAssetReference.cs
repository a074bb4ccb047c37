/*
 * A serializable resource reference typed to Timeline assets, with no members of its own.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Timeline;

[Serializable]
public class TimelineAssetReference : ResourceReference<TimelineAsset>
{

}
