using UnityEngine;

/// <summary>
/// Test view: when refresh is set, draws the terrain colours of size x size points, step apart
/// around the world origin, into a texture on R's material, then clears refresh.
/// </summary>
public class testtexturedrawscript : MonoBehaviour
{
    public bool refresh;
    public int size;
    public float step;
    public Renderer R;
    public Texture2D tex;

    void Update()
    {
        if (!refresh)
            return;
        tex = new Texture2D(size, size);
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
                tex.SetPixel(x, y, TerrainGenerator.TG.GetTerrainColor(new Vector3((x - size / 2) * step, 0, (y - size / 2) * step), false));
        }
        tex.Apply();
        R.material.SetTexture("_MainTex", tex);
        refresh = false;
    }
}
