// Stand-in for Unity's UnityEngine.UI.Image (engine not available here). Keeps its sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
