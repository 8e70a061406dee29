// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI, the UI text component (package not available here).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
