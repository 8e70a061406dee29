// Stand-in for TextMesh Pro's TMPro.TextMeshPro, the text component placed in the 3-D world (package not available here).
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
