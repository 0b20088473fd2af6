/*
 * Builds a flat ribbon mesh of width lineWidth along a polyline, offsetting each point sideways in
 * the horizontal plane while keeping its y. The mesh is rebuilt in LateUpdate only when update is
 * true, which Start and UpdateLine set, and the flag is cleared before building. Interior corners
 * are mitred, and the outer side of each turn gets extra vertices, with a cap on sharp turns.
 * Debug lines and rays trace the construction in the editor scene view.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
class FlatLineRenderer : MonoBehaviour {
    public Vector3[] vertices;
    /// <summary>
    /// Setting this requests one rebuild, and LateUpdate clears it.
    /// </summary>
    public bool update = true;

    public float lineWidth = 1;

    void Start () {
        update = true;
    }

    void LateUpdate () {
        if (!update)
            return;
        update = false;
        
        MeshFilter filter = GetComponent<MeshFilter>();
        // Clearing first leaves an empty mesh when fewer than two points exist; the flag is
        // already false, so nothing is drawn until UpdateLine is called again.
        filter.mesh.Clear();
    
        if (vertices.Length < 2)
            return;

        int crossA= 0, crossB =0;

        var verts = new List<Vector3>(vertices.Length * 2);

        var uvs = new List<Vector2>(vertices.Length * 2);

        Vector3[] corssLines = new Vector3[vertices.Length - 1];
        
        var tris = new List<int>(vertices.Length * 2);

        Vector2 uvUp = new Vector2(0, 0);
        Vector2 uvDown = new Vector2(1, 0);

        for (int i = 0; i < corssLines.Length; i++) {
            Vector3 dir = vertices[i+1] - vertices[i];
            // Dropping y keeps every perpendicular offset horizontal.
            dir.y = 0;
            corssLines[i] = dir.normalized;
            Debug.DrawLine(vertices[i], vertices[i]+corssLines[i], Color.green);
        }

        // Cross(dir, up) is the horizontal perpendicular; for dir (1,0,0) it is (0,0,1), so the
        // first pair sits lineWidth/2 on either side of the start point.
        var first = Vector3.Cross(corssLines[0], Vector3.up) * lineWidth / 2;
        int startIndex = verts.Count;
        
        crossA = 0;
        crossB = 1;
        
        // crossA always indexes the minus-side (uvDown) vertex and crossB the plus-side (uvUp)
        // vertex of the latest cross-section, and each segment is two triangles joining them to
        // the next pair.
        verts.Add(vertices[0] - first);
        verts.Add(vertices[0] + first);

        uvs.Add(uvDown);
        uvs.Add(uvUp);
        
        Debug.DrawRay(verts[0], Vector3.up, Color.yellow);
        Debug.DrawRay(verts[1], Vector3.up, Color.magenta);
        
        // Each interior point i joins segment i-1 to segment i; angle is their signed turn wrapped
        // into -π..π, and its sign picks which side of the corner is inside.
        for (int i = 1; i < vertices.Length-1; i++) {
            // Get the angle between two lines
            float angle = Mathf.Atan2(corssLines[i - 1].z, corssLines[i - 1].x) - Mathf.Atan2(corssLines[i].z, corssLines[i].x);

            // Bound angle between -PI  and PI
            for (; angle > Mathf.PI; angle -= 2 * Mathf.PI) { }
            for (; angle < -Mathf.PI; angle += 2 * Mathf.PI) { }

            // The miter offset is scaled by 1/cos(angle/2): a straight run gives 0.5*w/1.01 and a
            // 90° turn about 0.5*w/0.717, roughly 0.70*w, while the 0.01 keeps a full reversal
            // finite at 50*w.
            var cross = Vector3.Cross((corssLines[i - 1] + corssLines[i]).normalized, Vector3.up) * 0.5f * lineWidth / (Mathf.Abs(Mathf.Cos(angle / 2)) + 0.01f);

            startIndex = verts.Count;

            // To avoid intersections we need to know if the angle is positive or negative
            if (angle < 0)
            {
                // Update vertices
                verts.Add(vertices[i] + cross);
                // For a negative turn, one shared inner vertex sits on the plus side, with two
                // outer vertices a full width across, perpendicular to the incoming and outgoing
                // segments.
                verts.Add(verts[startIndex] - Vector3.Cross(corssLines[i - 1], Vector3.up) * lineWidth);
                verts.Add(verts[startIndex] - Vector3.Cross(corssLines[i], Vector3.up) * lineWidth);

                // Update UVs
                uvs.Add(uvUp);
                uvs.Add(uvDown);
                uvs.Add(uvDown);

                // Update triangles
                tris.AddRange(new int[] { crossA, crossB, startIndex + 1 });
                tris.AddRange(new int[] { startIndex + 1, crossB, startIndex });

                Debug.DrawRay(verts[startIndex], Vector3.up, Color.magenta);
                Debug.DrawRay(verts[startIndex + 1], Vector3.up, Color.cyan);
                Debug.DrawRay(verts[startIndex + 2], Vector3.up, Color.yellow);

                // Add cap
                if (angle < -60 * Mathf.Deg2Rad)
                {
                    // Turns sharper than 60° add a vertex along the averaged perpendicular and
                    // fill the outer corner with two triangles, while gentler turns close it with
                    // one.
                    verts.Add(verts[startIndex] - Vector3.Cross((corssLines[i - 1] + corssLines[i]).normalized, Vector3.up) * lineWidth);

                    uvs.Add(uvDown);

                    tris.AddRange(new int[] { startIndex + 1, startIndex, startIndex + 3 });
                    tris.AddRange(new int[] { startIndex, startIndex + 2, startIndex + 3 });

                    Debug.DrawRay(verts[startIndex + 3], Vector3.up, Color.red);
                }
                else
                {
                    tris.AddRange(new int[] { startIndex + 1, startIndex, startIndex + 2 });
                }

                // The next segment starts from the outgoing outer vertex on the minus side and the
                // shared inner vertex on the plus side.
                crossA = startIndex + 2;
                crossB = startIndex;
            }
            else if (angle > 0)
            {
                // Update vertices
                verts.Add(vertices[i] - cross);
                // A positive turn mirrors the negative case, with the shared inner vertex on the
                // minus side.
                verts.Add(verts[startIndex] + Vector3.Cross(corssLines[i - 1], Vector3.up) * lineWidth);
                verts.Add(verts[startIndex] + Vector3.Cross(corssLines[i], Vector3.up) * lineWidth);

                // Update UVs
                uvs.Add(uvDown);
                uvs.Add(uvUp);
                uvs.Add(uvUp);

                // Update triangles
                tris.AddRange(new int[] { crossA, crossB, startIndex });
                tris.AddRange(new int[] { startIndex, crossB, startIndex + 1 });

                Debug.DrawRay(verts[startIndex], Vector3.up, Color.yellow);
                Debug.DrawRay(verts[startIndex + 1], Vector3.up, Color.cyan);
                Debug.DrawRay(verts[startIndex + 2], Vector3.up, Color.magenta);

                // Add cap
                if (angle > 60 * Mathf.Deg2Rad)
                {
                    verts.Add(verts[startIndex] + Vector3.Cross((corssLines[i - 1] + corssLines[i]).normalized, Vector3.up) * lineWidth);

                    uvs.Add(uvUp);

                    tris.AddRange(new int[] { startIndex, startIndex + 1, startIndex + 3 });
                    tris.AddRange(new int[] { startIndex + 2, startIndex, startIndex + 3 });

                    Debug.DrawRay(verts[startIndex + 3], Vector3.up, Color.red);
                }
                else
                {
                    tris.AddRange(new int[] { startIndex, startIndex + 1, startIndex + 2 });
                }

                crossA = startIndex;
                crossB = startIndex + 2;
            }
            else
            {
                // A turn of exactly zero needs no corner geometry, only a pair at ±cross.
                verts.Add(vertices[i] - cross);
                verts.Add(vertices[i] + cross);

                uvs.Add(uvDown);
                uvs.Add(uvUp);

                tris.AddRange(new int[] { crossA, crossB, startIndex });
                tris.AddRange(new int[] { startIndex, crossB, startIndex + 1 });

                crossA = startIndex;
                crossB = startIndex + 1;

                Debug.DrawRay(verts[startIndex], Vector3.up, Color.yellow);
                Debug.DrawRay(verts[startIndex + 1], Vector3.up, Color.magenta);
                startIndex += 2;
            }
        }

        // The end pair uses the last segment's perpendicular, half a width on each side.
        var last = Vector3.Cross(corssLines[corssLines.Length - 1], Vector3.up) * lineWidth / 2;
        startIndex = verts.Count;
    
        verts.Add(vertices[vertices.Length-1] - last);
        verts.Add(vertices[vertices.Length-1] + last);

        uvs.Add(uvDown);
        uvs.Add(uvUp);

        tris.AddRange(new int[] { crossA, crossB, startIndex });
        tris.AddRange(new int[] { startIndex, crossB, startIndex + 1 });

        crossA = startIndex;
        crossB = startIndex + 1;

        Debug.DrawRay(verts[startIndex], Vector3.up, Color.yellow);
        Debug.DrawRay(verts[startIndex + 1], Vector3.up, Color.magenta);
        startIndex += 2;

        // Vertices are assigned before triangles so the new indices point at existing vertices.
        filter.mesh.vertices = verts.ToArray();
        filter.mesh.triangles = tris.ToArray();
        filter.mesh.uv = uvs.ToArray();
        filter.mesh.RecalculateNormals();

    }
    
    public void UpdateLine (Vector3[] vertices) {
        this.vertices = vertices;
        update = true;
    }
}
