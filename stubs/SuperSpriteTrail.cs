// Stand-in for the SuperSpriteTrail asset (a Unity sprite trail that can't be had here): it keeps the points its
// object passes while the trail is on; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class SuperSpriteTrail : MonoBehaviour
{
    public bool enableTrail;
    [System.NonSerialized] public List<Vector3> points = new List<Vector3>();

    void Update()
    {
        if (enableTrail && (points.Count == 0 || points[points.Count - 1] != transform.position)) points.Add(transform.position);
    }

    public void Clear() => points.Clear();
}
