// Stand-in for TextMeshPro (TMPro): a UI text that holds its string, with nothing drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
