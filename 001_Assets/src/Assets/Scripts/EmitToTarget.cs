/*
 * Stretches the first sprite of each Xft effect layer from this object toward Target. Each frame
 * the object turns to face Target, and the sprite length is set to the distance between them. The
 * length falls to zero while Target is inactive. Init is called by ElectricPole after an attack to
 * collapse the beam.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmitToTarget : MonoBehaviour {
    public Transform Target;
    public float SpriteWidth=1;
    float len;
    public List<Xft.EffectLayer> nodes;

    // Use this for initialization
    void Start () {
        len = 0;
        setSpriteSize(SpriteWidth,0);
    }

    public void Init() {
        len = 0;
        setSpriteSize(SpriteWidth,0);
    }
    // Update is called once per frame
    void Update () {
        // Skips all work while the parent object is switched off.
        if (!transform.parent.gameObject.activeSelf) {
            return;
        }
        if (Target.gameObject.activeSelf) {
            transform.LookAt(Target.position);
            len = Vector3.Distance(transform.position, Target.position);
            // The length is passed negated, so the sprite extends along the facing direction set
            // by LookAt.
            setSpriteSize(SpriteWidth, -len);
        } else {
            setSpriteSize(SpriteWidth, 0);
        }
    }


    void setSpriteSize(float w, float h) {
        foreach (var layer in nodes) {
            // Only the first active node of each layer is resized; null layers or layers with no
            // active nodes are skipped.
            if (layer != null && layer.ActiveENodes != null &&
                layer.ActiveENodes[0] != null && layer.GetActiveNodeCount() > 0) {
                var sp = layer.ActiveENodes[0].RenderObj as Xft.XftSprite;
                if (sp != null) sp.SetSizeXZ(w, h);
            }
        }
    }
}
