/*
 * Visual for one map zone. The tile material shows the owner's colour scheme, and the mesh vertex
 * colours carry the fade alpha. A point marker is visible only while the view is shown and not
 * disabled, and it spins while the zone is selected.
 */
using UnityEngine;

public class UIDominationMapElementView : UIElement 
{
    public UIView pointView;
    public Vector3 pointRotateSpeed;

    public Renderer tileRenderer;
    public Material[] colorSchemes;
    public Material defaultMaterial;

    private bool disabled;
    private bool selected;

    private Mesh mesh;
    private Color[] colors;

    public override bool show 
    { 
        get 
        {
            return base.show;
        }
        set 
        { 
            base.show = value;
            pointView.show = value && !disabled;
        } 
    }

    private void Start()
    {
        var filter = GetComponent<MeshFilter>();
        // MeshFilter.mesh gives this object its own copy of the mesh, so vertex colour changes
        // affect only this tile. All colours start white, so only alpha varies.
        mesh = filter.mesh;
        
        colors = new Color[mesh.vertexCount];
        for (int i = 0; i < colors.Length; i++) 
        {
            colors[i] = Color.white;
        }
        mesh.colors = colors;
    }

    public void SetDisabled(bool value)
    {
        disabled = value;
        pointView.show = show && !disabled;
    }

    /// <summary>
    /// Deselecting snaps the marker back to no rotation; Update spins it only while the zone is
    /// selected.
    /// </summary>
    public void SetSelected(bool value)
    {
        selected = value;
        if (!selected)
        {
            pointView.rotation = Quaternion.identity;
        }
    }

    public void SetColorScheme(int id)
    {
        tileRenderer.material = colorSchemes[id];
    }

    public void ResetColorScheme()
    {
        tileRenderer.material = defaultMaterial;
    }

    /// <summary>
    /// Only alpha changes here; the colour channels stay white.
    /// </summary>
    public override void SetAlphaParam(float value)
    {
        for (int i = 0; i < colors.Length; i++) 
        {
            Color color = colors[i];
            color.a = value;
            colors[i] = color;
        }
       
        mesh.colors = colors;
    }

    private void Update()
    {
        if (selected)
        {
            pointView.transform.Rotate(pointRotateSpeed* Time.deltaTime);
        }
    }

    private void OnDrawGizmosSelected()
    {
    }
}
