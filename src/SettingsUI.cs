using UnityEngine;

///	<summary> Settings submenu. </summary>
public class SettingsUI : SubMenuBaseWindow {}
