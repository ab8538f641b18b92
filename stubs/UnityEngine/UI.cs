// Stand-in for UnityEngine.UI's Text and UnityEngine.Canvas (engine not available here): components that keep their text.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}
