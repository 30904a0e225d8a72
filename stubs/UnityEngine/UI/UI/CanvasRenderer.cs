// Stand-in for UnityEngine's CanvasRenderer (Unity UI module): the alpha and colour a UI graphic is drawn with.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color color = Color.white;

        public bool cull { get; set; }

        public void SetAlpha(float alpha)
        {
            color.a = alpha;
        }

        public float GetAlpha()
        {
            return color.a;
        }

        public void SetColor(Color value)
        {
            color = value;
        }

        public Color GetColor()
        {
            return color;
        }

        public void Clear()
        {
        }
    }
}
