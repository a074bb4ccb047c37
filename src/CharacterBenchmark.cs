/*
 * Benchmark panel for UI buttons. At Start it caches every active mesh and skinned renderer with
 * its first shared material, every Animator, and the camera's post-processing profile. Later calls
 * toggle environment and character visibility, swap all cached renderers between one gray material
 * and their originals, flip each animator, and flip anti-aliasing. It also sets a fullscreen 16:9
 * resolution from whichever dimension was typed.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public class CharacterBenchmark : MonoBehaviour
{
    public GameObject environment;
    public GameObject characters;

    /// <summary>
    /// True while grayMaterial is shown; false means the cached originals are in place.
    /// </summary>
    bool defaultMaterial;
    public Material grayMaterial;

    public MeshRenderer[] allMR;
    Material[] allMRMaterials;

    public SkinnedMeshRenderer[] allSMR;
    Material[] allSMRMaterials;

    public Animator[] allAnimators;

    PostProcessingProfile PPP;

    public bool antiAliasing = true;

    public InputField inputWidth;
    int width = 1920;

    public InputField inputHeight;
    int height = 1080;

    public Vector2 screenSize = new Vector2(1920, 1080);

    void Start()
    {
        // Only renderers present and active at Start are cached; objects spawned later are not
        // swapped.
        allMR = FindObjectsOfType<MeshRenderer>();
        allMRMaterials = new Material[allMR.Length];
        allSMR = FindObjectsOfType<SkinnedMeshRenderer>();
        allSMRMaterials = new Material[allSMR.Length];

        for (int i = 0; i < allMR.Length; i++)
        {
            allMRMaterials[i] = allMR[i].sharedMaterial;
        }
        for (int i = 0; i < allSMR.Length; i++)
        {
            allSMRMaterials[i] = allSMR[i].sharedMaterial;
        }
        allAnimators = FindObjectsOfType<Animator>();
        // Expects the first Camera found to carry a PostProcessingBehaviour; its profile is what
        // EnableAntiAliasing edits.
        PPP = FindObjectOfType<Camera>().GetComponent<PostProcessingBehaviour>().profile;
    }

    public void ShowHideEnvironment()
    {
        environment.SetActive(!environment.activeSelf);
    }

    public void ShowHideCharacters()
    {
        characters.SetActive(!characters.activeSelf);
    }

    public void SwapMaterials()
    {
        defaultMaterial = !defaultMaterial;
        for (int i = 0; i < allMR.Length; i++)
        {
            allMR[i].sharedMaterial = defaultMaterial ? grayMaterial : allMRMaterials[i];
        }
        for (int i = 0; i < allSMR.Length; i++)
        {
            allSMR[i].sharedMaterial = defaultMaterial ? grayMaterial : allSMRMaterials[i];
        }
    }

    public void EnableAnimators()
    {
        for (int i = 0; i < allAnimators.Length; i++)
        {
            // Each animator flips on its own, so one that was already off comes back on while the
            // others turn off.
            allAnimators[i].enabled = !allAnimators[i].enabled;
        }
    }

    public void EnableAntiAliasing()
    {
        antiAliasing = !antiAliasing;
        PPP.antialiasing.enabled = antiAliasing;
    }

    public void SetScreenSizeFromWidth()
    {
        width = int.Parse(inputWidth.text);
        // Example: 1920 gives 1080; 1366 gives 768.375, truncated to 768. Text that is not an
        // integer makes int.Parse throw before any size changes.
        height = (int)(width * 9f / 16f);
        inputHeight.text = height.ToString();
        SetScreen();
    }

    public void SetScreenSizeFromHeight()
    {
        height = int.Parse(inputHeight.text);
        // Example: 720 gives 1280; 1000 gives 1777.77, truncated to 1777.
        width = (int)(height * 16f / 9f);
        inputWidth.text = width.ToString();
        SetScreen();
    }

    void SetScreen()
    {
        screenSize = new Vector2(width, height);
        Screen.SetResolution((int)screenSize.x, (int)screenSize.y, true);
    }
}
