using UnityEngine;

/// <summary>
/// A 3D mesh showing one sprite of an atlas; scale is the object's local scale.
/// </summary>
public class MeshAtlas : MonoBehaviour
{
    public string spriteName;

    public Vector3 scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }
}
