/*
 * Arrow drawn from one map point to another in a faction colour; setting disable hides the whole
 * object.
 */
using UnityEngine;

public class UIPointArrowView : UIElement 
{
    public Renderer elementRenderer;

    public Transform rootPoint;
    public Transform targetPoint;

    public Material[] colorSchemes;

    public float mapSize;

    private Material material;

    public bool disable { set { gameObject.SetActive(!value); } }

    public void SetColorScheme(int id)
    {
        // Making a new material copy on each call keeps alpha changes off the shared scheme asset.
        material = Instantiate(colorSchemes[id]) as Material;
        elementRenderer.material = material;
    }

    public void SetPoint(Vector3 pointA, Vector3 pointB)
    {
        position = pointA;

        var directional = pointB - pointA;

        // Mirrors x when the target lies left of the start. For A at the origin and B at (-5, 2,
        // 0), the dot product is -5, so scale.x is -1.
        scale = new Vector3(Mathf.Sign(Vector3.Dot(Vector3.right, directional)), 1, 1);
        rotation = Quaternion.LookRotation(directional, Vector3.back);

        targetPoint.position = pointB;
    }

    public override void SetAlphaParam(float value)
    {
        if (material != null)
        {
            Color color = material.color;
            color.a = value;
            material.color = color;
        }
    } 

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(position, position + transform.forward * mapSize);
    }
}
