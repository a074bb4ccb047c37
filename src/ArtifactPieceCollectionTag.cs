using UnityEngine;

/// <summary>
/// Marks an object that can take an artifact piece when the popup is closed.
/// </summary>
public class ArtifactPieceCollectionTag : MonoBehaviour
{
}
