/*
 * Replaces this object's mesh UVs once on start, mapping the whole texture onto the first four
 * vertices and sending every other vertex to (-1, -1).
 */
using UnityEngine;

public class Poster : MonoBehaviour
{
    private void Start()
    {
        // Unity needs the UV array length to match the mesh's vertex count, so this expects a
        // 24-vertex mesh.
        Vector2[] uv = new Vector2[24];
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(1, 0);
        uv[2] = new Vector2(0, 1);
        uv[3] = new Vector2(1, 1);

        uv[4] = new Vector2(-1, -1);
        uv[5] = new Vector2(-1, -1);
        uv[6] = new Vector2(-1, -1);
        uv[7] = new Vector2(-1, -1);
        uv[8] = new Vector2(-1, -1);
        uv[9] = new Vector2(-1, -1);
        uv[10] = new Vector2(-1, -1);
        uv[11] = new Vector2(-1, -1);
        uv[12] = new Vector2(-1, -1);
        uv[13] = new Vector2(-1, -1);
        uv[14] = new Vector2(-1, -1);
        uv[15] = new Vector2(-1, -1);
        uv[16] = new Vector2(-1, -1);
        uv[17] = new Vector2(-1, -1);
        uv[18] = new Vector2(-1, -1);
        uv[19] = new Vector2(-1, -1);
        uv[20] = new Vector2(-1, -1);
        uv[21] = new Vector2(-1, -1);
        uv[22] = new Vector2(-1, -1);
        uv[23] = new Vector2(-1, -1);
        // Reading MeshFilter.mesh gives this object its own mesh instance, so other objects
        // sharing the asset keep their UVs.
        gameObject.GetComponent<MeshFilter>().mesh.uv = uv;
    }
}
