/*
 * Every frame, in the editor too, copies Tint, Offset and Tiling into the material of this
 * object's Graphic, using TextureName for the texture and _ShineTint for the color.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Graphic))]
public class UIShineController : MonoBehaviour
{
    private Renderer _renderer;

    private Graphic _image;
    private int _tintHash;

    public Vector2 Offset = Vector2.zero;
    public Vector2 Tiling = Vector2.one;
    public Color Tint = Color.white;
    public string TextureName = "_ShineTex";

    void Awake()
    {
        GetMaterial();
    }

    Material GetMaterial()
    {
        // Once the Graphic is cached, the property id lookup and GetComponent do not run again.
        if (_image != null) return _image.material;

        _tintHash = Shader.PropertyToID("_ShineTint");

        _image = GetComponent<Graphic>();

        return _image.material;
    }

    void Update()
    {
        var mat = GetMaterial();

        mat.SetColor(_tintHash, Tint);
        mat.SetTextureOffset(TextureName, Offset);
        mat.SetTextureScale(TextureName, Tiling);
    }
}
