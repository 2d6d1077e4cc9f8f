// Stands in for Unity UI (uGUI, namespace UnityEngine.UI): only InputField, keeping its text.
namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text = "";
    }
}
