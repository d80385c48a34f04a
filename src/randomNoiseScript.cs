/*
 * Computes a terrain height from layered Perlin noise grouped into biomes. For each biome,
 * Randomize samples a low-frequency noise as a weight, adds that biome's zero-centred noise layers
 * scaled by the weight, and scales the total by MHeight. Start only looks up the menu data object.
 */
using System.Collections.Generic;
using UnityEngine;


public class randomNoiseScript : MonoBehaviour
{
    public string SSeed;
    public float FSeed;
    public float MHeight;
    public float MXScale;
    public float MYScale;


    public List<Biome> Biomes;



    private void Start()
    {
        GameObject data = GameObject.Find("DataFromMenu");
        if (data == null) return;
        
        DataFromMenuScript dt = data.GetComponent<DataFromMenuScript>();

    }


    public float Randomize(float x, float y, Vector3 pV) {
        Vector2 pos = new Vector2(x, y) + new Vector2(pV.x, pV.z);
        float yc = 0;
        for (int b = 0; b < Biomes.Count; b++) {
            // The biome offset is FSeed*(b+1), while noise offsets use FSeed*(n+1) whatever the
            // biome.
            float bseed = FSeed * (b + 1);
            float ybv = Mathf.PerlinNoise(bseed + pos.x * (1f/Biomes[b].BXScale * MXScale), bseed + pos.y * (1f / Biomes[b].BYScale * MYScale));
            // The weight is 0 wherever the biome noise is at or below BMinHeight and rises to 1 at
            // noise 1. For example, BMinHeight 0.5 and noise 0.75 give 0.5.
            ybv = Mathf.InverseLerp(Biomes[b].BMinHeight, 1, ybv);
            for (int n = 0; n < Biomes[b].Noises.Count; n++) {
                float seed = FSeed * (n + 1);
                // Subtracting 0.5 centres each layer on zero, so layers raise and lower the
                // ground.
                yc += (Mathf.PerlinNoise(seed + pos.x * (1f / Biomes[b].Noises[n].NXScale * MXScale), seed + pos.y * (1f / Biomes[b].Noises[n].NYScale * MYScale)) - 0.5f) * Biomes[b].Noises[n].NHeight * ybv;
            }
        }
       
        return yc * MHeight;
    }


    [System.Serializable]public class Noise {
 
        public float NHeight;
        public float NXScale;
        public float NYScale;
    }
    [System.Serializable]
    public class Biome {
        public float BMinHeight;
        public float BXScale;
        public float BYScale;
        public List<Noise> Noises;
    }
}
