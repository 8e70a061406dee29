using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The colour legend and colour settings: one legend entry per box type 0-10 (its colour is the
/// colour of that type's boxes; Global dims it when the type is hidden), the car-length limits that
/// colour type-2 boxes, the box transparency, and the custom gradients of colour mode 2.
/// </summary>
public class ColorManager : MonoBehaviour
{
    public static ColorManager Instance;

    [Header("Box type legend")]
    public Image ColorType0;
    public Image ColorType1;
    public Image ColorType2;
    public Image ColorType3;
    public Image ColorType4;
    public Image ColorType5;
    public Image ColorType6;
    public Image ColorType7;
    public Image ColorType8;
    public Image ColorType9;
    public Image ColorType10;

    /// <summary>
    /// Lower car-length limit in metres for the length gradient of type-2 boxes.
    /// </summary>
    [Header("Boxes")]
    public Slider MinCarLengthLimit;
    /// <summary>
    /// Upper car-length limit, read in reverse: the limit is maxValue - value + 1.
    /// </summary>
    public Slider MaxCarLengthLimit;
    /// <summary>
    /// Box opacity in percent (0-100).
    /// </summary>
    public Slider BBoxTransparentSlider;

    /// <summary>
    /// The gradients colour mode 2 chooses from (GlobalRef.Mode_CustomGradient.index).
    /// </summary>
    [Header("Custom gradients")]
    public List<Gradient> CustomGradients = new List<Gradient>();
    /// <summary>
    /// Width in texels of the texture a custom gradient is baked into.
    /// </summary>
    public int CustomGradientTextureWidth = 256;
    /// <summary>
    /// The chosen custom gradient, baked; it is the points' _RainbowTex in colour mode 2.
    /// </summary>
    [HideInInspector] public Texture2D CustomGradientTexture;
    [HideInInspector] public int CurrentCustomGradientIndex = -1;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Bakes custom gradient index into CustomGradientTexture and gives it to the first point
    /// material as _RainbowTex. An index with no gradient changes nothing.
    /// </summary>
    public void Color_ChangeCustomGradient(int index)
    {
        if (CustomGradients == null || index < 0 || index >= CustomGradients.Count || CustomGradients[index] == null)
        {
            Debug.Log("Color_ChangeCustomGradient: no custom gradient " + index);
            return;
        }

        int width = Mathf.Max(2, CustomGradientTextureWidth);
        if (CustomGradientTexture == null || CustomGradientTexture.width != width)
        {
            CustomGradientTexture = new Texture2D(width, 1, TextureFormat.RGBA32, false);
            CustomGradientTexture.wrapMode = TextureWrapMode.Clamp;
        }
        Gradient gradient = CustomGradients[index];
        for (int x = 0; x < width; x++)
        {
            CustomGradientTexture.SetPixel(x, 0, gradient.Evaluate(x / (float)(width - 1)));
        }
        CustomGradientTexture.Apply();
        CurrentCustomGradientIndex = index;

        if (MeshesManager.Instance != null && MeshesManager.Instance.pointsMaterial.Count > 0)
        {
            MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", CustomGradientTexture);
        }
    }
}
