/*
 * Detail view for main artifacts that lists only found ones, in their configured order, and shows
 * each as a 3D mesh. Show opens on the first found artifact and enables the mesh. Each frame the
 * mesh spins with the scroll rect's horizontal velocity.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class MuseumMainArtifactsDetailView : MuseumDetailView<MuseumMainArtifactsDetailView, ArtifactSetup>
{
    [SerializeField][Required] private MeshRenderer _artifactMeshRenderer;
    [SerializeField][Required] private MeshFilter _artifactMeshFilter;
    [SerializeField][Required] private ScrollRect _scrollRect;
    [SerializeField][Required] private float _artifactTurnSpeed;

    protected override List<ArtifactSetup> ObjectsToShow
    {
        get { return GameParameters.Instance.AllArtifacts.Where((setup, i) => setup.IsFound()).ToList(); }
    }

    protected override List<ArtifactSetup> AllObjects { get { return GameParameters.Instance.AllArtifacts; } }

    protected override void Update()
    {
        base.Update();
        // Velocity is divided by screen width so the spin rate does not depend on resolution. For
        // example, velocity 540 on a 1080-wide screen gives half the turn speed in degrees per
        // second.
        _artifactMeshRenderer.transform.eulerAngles += (Vector3.up * (_scrollRect.velocity.x / Screen.width)* _artifactTurnSpeed * Time.deltaTime);
    }

    public override void Show()
    {
        base.Show();
        ShowObject(ObjectsToShow.FirstOrDefault());
        _artifactMeshFilter.gameObject.SetActive(true);
        _artifactMeshRenderer.enabled = true;
    }

    public override void Hide()
    {
        base.Hide();
        _artifactMeshFilter.gameObject.SetActive(false);
    }

    protected override void GoBack()
    {
        MuseumMainArtifactsScreen.Instance.Show();
    }
    protected override void OnObjectSetup(ArtifactSetup objectToShow)
    {
        // Stops leftover scroll motion and resets the mesh object's rotation, so each newly shown
        // artifact starts unturned.
        _scrollRect.velocity = Vector2.zero;
        _artifactMeshFilter.gameObject.transform.rotation = Quaternion.identity;
        _artifactMeshRenderer.material = objectToShow.PieceMaterial;
        _artifactMeshFilter.sharedMesh = objectToShow.WholeMesh;
    }
}
