/*
 * Settings for level design held in one ScriptableObject. They cover grid snapping and drawing,
 * the default layer for dropped prefabs, prefab lists, hierarchy roots, sprite pixels per unit,
 * timeline dialog colors and facial-expression preview options. Only IsActive derives a value from
 * the fields.
 */
using UnityEngine;
using ELRENOR;

public class LDSharedSettings : ScriptableObjectSingleton<LDSharedSettings> {
    [Header("LD Mode")]
    public bool LDModeEnabled;

    #region Grid

    [Header("Grid")]
    public Vector3 size;
    public bool x;
    public bool y;
    public bool z;
    public bool active;
    public LayerMask layersToSnapPosition;
    public LayerMask layersToSnapVertices;

    public Material blockMaterial;
    public Material groundMaterial;

    public bool linkXY = true;
    public bool draw = true;

    /// <summary>
    /// The default layer to give the LD prefabs when they are dropped into the scene.
    /// </summary>
    public int DefaultLayer {
        get { return _defaultLayer; }
        set { _defaultLayer = value; }
    }
    /// <summary>
    /// Serialized but hidden in the inspector, so it is stored with the asset and changed only
    /// through DefaultLayer.
    /// </summary>
    [HideInInspector][SerializeField]
    int _defaultLayer;

    public Color color = Color.gray;
    public Color majorColor = Color.black;
    public int majorFactor = 4;
    public float gridZPos = -5;

    /// <summary>
    /// The grid counts as active only when the flag is set and at least one axis is enabled; active
    /// with x, y and z all false gives false.
    /// </summary>
    public bool IsActive => active && (x || y || z);




    [Header("Navmesh editor")]
    public Color verticeColor = Color.cyan;
    #endregion

    #region Dev
    [Header("Prefabs")]
    public GameObject[] availablePrefabs;
    #endregion

    public GameObject LDSceneHierachy;
    public GameObject LDEnvHierachy;

    [Header("Images")]
    public int spritePixelPerUnit = 128;


    [Header("Timeline")]
    public timelineColor[] dialogColors;





    [Header("Facial Expression Editor")]
    public Color previewBackgroundColor = Color.gray;
    public ePauseAnimationMode previewPauseAnimationMode;

    bool altIsPressed;

    public enum ePauseAnimationMode
    {
        none,
        altKey,
        always,
    }
}
