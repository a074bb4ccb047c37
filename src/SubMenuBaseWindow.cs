using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
///	<summary> Details. </summary>
public class SubMenuBaseWindow : BaseWindow
{

}
