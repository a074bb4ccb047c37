using UnityEngine;

///	<summary> How to play submenu. </summary>
public class HowToPlayUI : SubMenuBaseWindow {}
