/*
 * Global static store for the current light values, an optional override, area light values and
 * whether the level is a past level. Each setter writes exactly one of these values.
 */
using UnityEngine;

public static class LightingSettings {
	public static LightValues _currentLightSetting = LightValues.Neutral;
	/// <summary>
	/// Null means no override is active; ResetOverrideLightSetting returns to that state.
	/// </summary>
	public static LightValues? _overrideLightSetting = null;
	public static LightValues _areaLightValues = LightValues.Neutral;
	public static bool IsPastLevel { get; private set; }

	public static void ResetOverrideLightSetting() {
		_overrideLightSetting = null;
	}

	/// <summary>
	/// isOverride picks which slot receives the values; the other slot is left unchanged.
	/// </summary>
	public static void ApplyLightSetting(LightValues lightSettingAsset, bool isOverride = false) {
		if (isOverride) {
			_overrideLightSetting = lightSettingAsset;
		}else {
			_currentLightSetting = lightSettingAsset;
		}
	}

	public static void ApplyAreaLightValues(LightValues values) {
		_areaLightValues = values;
	}

	public static void SetTimePeriod(bool isPastLevel) {
		IsPastLevel = isPastLevel;
	}
}
