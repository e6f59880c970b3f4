/*
 * Force bar made of tile elements around a centre tile at index 0. SetArea sorts the other tiles
 * by distance from a direction vector and paints the nearest ones in a faction's colours, so
 * several calls build up a ring divided among factions. SetColorScheme resets every tile first.
 * Tiles move between layers 30 and 31 as the bar is shown or hidden, and they fade by vertex
 * alpha.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIForcesBar : UIContainer
{
    [Serializable]
    public class Element
    {
        /// <summary>
        /// Sorts nearest-first by squared distance from point to each element's offset position;
        /// comparing squared distances needs no square root.
        /// </summary>
        public class DistanceComparer : System.Collections.Generic.Comparer<Element>
        {
            public Vector3 point;

            public override int Compare(Element a, Element b)
            {
                var distanceA = (point - a.localPosition).sqrMagnitude;
                var distanceB = (point - b.localPosition).sqrMagnitude;

                return distanceA == distanceB ? 0 : (distanceA < distanceB ? -1 : 1);
            }
        }

        public GameObject gameObject;
        public Vector3 pivot;

        private Transform transfrom;
        private Renderer renderer;
        private Mesh mesh;
        private Color[] colors;

        /// <summary>
        /// The transform is cached on first use; pivot shifts the measured point away from the
        /// object's origin.
        /// </summary>
        public Vector3 localPosition { get { if (transfrom == null) transfrom = gameObject.transform; return transfrom.localPosition + pivot; } }

        public Material material { set { if (renderer == null) renderer = gameObject.GetComponent<Renderer>(); renderer.material = value; } }
        /// <summary>
        /// The first assignment copies the mesh and sets all vertex colours to white; every
        /// assignment then sets only alpha.
        /// </summary>
        public float alpha { set { if (mesh == null) { mesh = gameObject.GetComponent<MeshFilter>().mesh; colors = new Color[mesh.vertexCount]; for (int i = 0; i < colors.Length; i++) {colors[i] = Color.white;} mesh.colors = colors; } for (int i = 0; i < colors.Length; i++) {Color color = colors[i]; color.a = value; colors[i] = color; } mesh.colors = colors; } }
        public int layer { set { gameObject.layer = value; } }
    }

    private const int CENTER_ELEMENT_INDEX = 0;

    public System.Collections.Generic.List<Element> elements;

    public Material[] colorsSchemes;
    public Material defaultMaterial;

    private System.Collections.Generic.List<Element> sortedElements;

    private Element.DistanceComparer elementsDistanceComparer = new Element.DistanceComparer();
    
    #region Public Properties

    public override bool show
    {
        get
        {
            return base.show;
        }
        set 
        { 
            base.show = value;
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].layer = value ? 30 : 31;
            }
        }
    }

    #endregion

    #region Public Methods
    public override void SetAlphaParam(float value)
    {
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].alpha = value;
        }
    }

    public void SetCenter(int colorScheme = -1)
    {
        elements[CENTER_ELEMENT_INDEX].material = GetColorScheme(colorScheme);
    }

    public void SetColorScheme(int colorScheme = -1)
    {
        for (int i = 0; i < elements.Count; i++)
        {
            elements[i].material = GetColorScheme(colorScheme);
        }
    }

    /// <summary>
    /// The sorted list is built once without the centre tile, then reused and re-sorted on each
    /// call. Example: area 3 paints the three tiles nearest vector, and an area larger than the
    /// tile count paints them all.
    /// </summary>
    public void SetArea(Vector3 vector, int area, int colorScheme = -1)
    {
        if(sortedElements == null)
        {
            sortedElements = new System.Collections.Generic.List<Element>(elements);
            sortedElements.RemoveAt(CENTER_ELEMENT_INDEX);
        }

        elementsDistanceComparer.point = vector;
        sortedElements.Sort(elementsDistanceComparer);
        for (int i = 0; i < area; i++)
        {
            if (i < sortedElements.Count)
            {
                sortedElements[i].material = GetColorScheme(colorScheme);
            }
        }
    }

    #endregion

    #region Utility
    /// <summary>
    /// -1, or any index outside colorsSchemes, falls back to defaultMaterial.
    /// </summary>
    private Material GetColorScheme(int index)
    {
        return index >= 0 && index < colorsSchemes.Length ? colorsSchemes[index] : defaultMaterial;
    }

    #endregion

    #region Editor
    private void OnDrawGizmosSelected()
    {
        if (elements != null)
        {
            Gizmos.color = Color.yellow;
            for (int i = 0; i < elements.Count; i++)
            {
                Gizmos.DrawSphere(position + elements[i].localPosition, 10f);
            }
        }
    }
    #endregion
}
