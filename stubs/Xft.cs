// Stand-in for the Xffect asset (Xft, a Unity effect library that can't be had here): an effect layer with one live
// node whose sprite keeps the size set; nothing is drawn.
using UnityEngine;

namespace Xft
{
    public class EffectLayer : MonoBehaviour
    {
        [System.NonSerialized] public EffectNode[] ActiveENodes = { new EffectNode() };

        public int GetActiveNodeCount() => ActiveENodes.Length;
    }

    public class EffectNode
    {
        public RenderObject RenderObj = new XftSprite();
    }

    public class RenderObject { }

    public class XftSprite : RenderObject
    {
        public float Width, Height;

        public void SetSizeXZ(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }
}
