/*
 * Single-member enum naming an editor setting; its only value is 0.
 */
namespace MiveRix.GameSetup
{
    public enum GameSetupEditorSettings
    {
        UseAssetBundlesInEditor
    }
}
