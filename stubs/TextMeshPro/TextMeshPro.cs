// Stands in for TextMesh Pro's 3D text component (TMPro.TextMeshPro): it keeps the text and colours the game sets;
// nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public Color32 faceColor = new Color32(255, 255, 255, 255);
    }
}
