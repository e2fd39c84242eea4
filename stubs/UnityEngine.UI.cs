// Stand-in for Unity UI (UnityEngine.UI): graphics keep their colour, sprite and faded alpha; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        internal float fadeAlpha = 1f;
        public CanvasRenderer canvasRenderer => new CanvasRenderer(this);

        // Fades take effect at once: canvasRenderer.GetAlpha() is the target alpha straight away.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
