/*
 * Builds one square terrain tile on a job thread. Execute samples a height for each grid vertex
 * through randomize and writes two triangles per grid cell. For near tiles it then snaps vertices
 * onto the four-corner footprints in holeCoords and blanks out the triangles inside them. Heights
 * come from seeded, layered Perlin noise shifted by pos, faded toward zero near edgeOfWorld, then
 * pulled toward building and road heights. Normals are averaged over a grid padded with one extra
 * ring of sampled vertices, and UVs and vertex colours are derived from the final positions and
 * heights.
 */
using System;
using UnityEngine;
using Unity.Collections;
using Unity.Jobs;
using Unity.Burst;
using Unity.Mathematics;

[BurstCompile]
public struct TerrainGenerationJob: IJob
{
    public int resolution;                                      // Resolution

    public int tileSize;                                        // Tile size

    public int drawDistance;                                    // Draw distance

    public int seed;                                            // Seed

    public bool distant;                                        // Is distant terrain?

    public float edgeOfWorld;                                   // Where does the world end?

    public float edgeOfWorldGradient;                           // Grandiet of edge of world

    /// <summary>
    /// Indexed by road number, the same index as roadCoordLengths. AlignToRoad compares a squared
    /// distance with this value squared, and fades the flattening out between half of it and all of
    /// it.
    /// </summary>
    public NativeArray<float> roadRange;                        // Road range to flatten the world

    /// <summary>
    /// Each entry is the count of consecutive roadCoords points that belong to one road.
    /// AlignToRoad walks roadCoords in these runs, so the counts must sum to no more than
    /// roadCoords.Length.
    /// </summary>
    public NativeArray<int> roadCoordLengths;                   // Road coorinates lengths (which road which coordinate)

    /// <summary>
    /// x and z are compared with the pos-shifted sample position c, and y is the height blended
    /// into the terrain.
    /// </summary>
    public NativeList<Vector3> roadCoords;                      // Road coordinates values

    /// <summary>
    /// Matches buildingCoords by index. x is the squared radius inside which the terrain takes the
    /// building's height exactly, and y is the squared radius where the blend back to noise ends.
    /// </summary>
    public NativeList<Vector2> buildingRanges;                  // Building ranges

    public NativeList<Vector3> buildingCoords;                  // Building coordinates

    /// <summary>
    /// Read in groups of four corners, so the length must be a multiple of four. The corners are
    /// compared directly with verts, so they are in tile-local coordinates, unlike roads and
    /// buildings, which are compared after pos is added.
    /// </summary>
    public NativeArray<Vector3> holeCoords;                     // Building base coordinates

    public Vector2 pos;                                         // Position of the terrain to generate

    /// <summary>
    /// Holds resolution*resolution entries in row-major order, at index j + i*resolution, with j
    /// along x and i along z.
    /// </summary>
    public NativeArray<Vector3> verts;                          // Generated vertex coordinates

    /// <summary>
    /// Holds (resolution-1)^2*6 entries. A triangle whose centroid lies inside a hole has all three
    /// of its slots overwritten with -1.
    /// </summary>
    public NativeArray<int> tris;                               // Drawing order of the vertecies

    public NativeArray<Vector2> uv;                             // UV coordinates for the terrain

    public NativeArray<Vector3> normals;                        // Normals for the terrain mesh

    public NativeArray<Color> colors;                           // Color of each vertex

    public float rtile;                                         // Tile uv localized

    /// <summary>
    /// Overwritten in Execute with the squared grid spacing. A vertex outside a hole snaps to a
    /// corner only when it is closer than this.
    /// </summary>
    public float sdist;                                         // SQrDistance of the building terrain proximitiy

    /// <summary>
    /// Set in Execute to minus half the tile so the grid is centred on the tile origin; for
    /// example, tileSize 100 gives vertices from -50 to +50.
    /// </summary>
    public Vector2 offset;                                      // Offset of the terrain (which is drawn from the middle of the generation)

    private float lerp1;                                        // Lerp edge of world (Vertical)

    private float lerp2;                                        // Lerp edge of world (Horizontal)

    private int lastj;                                          // Help when generating roads

    private int j;                                              // Help when generating roads

    private float dist;                                         // Help when generating roads

    private float dist2;                                        // Help when generating roads

    private int closestin1;                                     // Index of the closest road coordinate

    private int closestin2;                                     // Index of the second closest road coordinate

    private float closesth1;                                    // Help when generating roads

    private float closesth2;                                    // Help when generating roads

    private float closestDist1;                                 // Help when generating roads

    private float closestDist2;                                 // Help when generating roads

    private int closestRangein1;                                // Help when generating roads

    private int closestRangein2;                                // Help when generating roads

    private Vector2 c1;                                         // Help when generating roads

    private Vector2 c2;                                         // Help when generating roads

    private float lerpElhalvanyulas;                            // Help when generating roads

    private float lerpTav;                                      // Help when generating roads

    private float buildingDist2;                                // Help when generating roads

    private float value2;                                       // Help when generating roads

    /// <summary>
    /// Set by AlignToBuilding or AlignToRoad. When it is true after the road pass, randomize
    /// returns FveryCloseToBuilding instead of the blended value.
    /// </summary>
    private bool BveryCloseToBuilding;                          // Help when generating roads

    private float FveryCloseToBuilding;                         // Help when generating roads

    public void Execute()
    {
        // Spacing between grid vertices: resolution points span tileSize, so tileSize 100 with
        // resolution 11 gives 10 units per step.
        float increment = (float)tileSize / (float)(resolution - 1);
        sdist = increment * increment;
        offset = new Vector2(-tileSize * 0.5f, -tileSize * 0.5f);
        int v = 0;
        int t = 0;
        for (int i = 0; i < resolution; i++) // Foreach row
        {
            for (int j = 0; j < resolution; j++) // Foreach column
            {
                verts[v] = new Vector3(j * increment + offset.x, randomize(new Vector2(j * increment + offset.x, i * increment + offset.y)), i * increment + offset.y); // Generate vertex
                // Each cell is split into two triangles that share the diagonal from v to
                // v+resolution+1; with resolution 3, cell 0 gives (0,3,4) and (4,1,0).
                if (j < resolution - 1 && i < resolution - 1) // If this is not the last column or last row
                {
                    tris[t + 0] = v + 0;
                    tris[t + 1] = v + resolution;
                    tris[t + 2] = v + resolution + 1;
                    tris[t + 3] = v + resolution + 1;
                    tris[t + 4] = v + 1;
                    tris[t + 5] = v;
                    t += 6;
                }
                v++;
            }
        }
        // A padded copy of the grid with one extra ring of vertices, sampled from the same height
        // function. It is used only for normals, so edge vertices also see the slope of the ground
        // beyond the tile.
        Vector3[] cverts = new Vector3[(resolution + 2) * (resolution + 2)];
        int[] ctris = new int[(resolution + 1) * (resolution + 1) * 2 * 3];
        t = 0;
        for (int i = -1; i <= resolution; i++) // Foreach row + border
        {
            for (int j = -1; j <= resolution; j++) // Foreach column + border
            {
                // Index in the padded grid, whose row length is resolution+2; i=-1, j=-1 maps to
                // 0, and i=0, j=0 maps to resolution+3.
                v = (j + 1) + (i + 1) * (resolution + 2);
                // Interior points reuse the heights already computed, so both grids agree.
                if (j >= 0 && j < resolution
                && i >= 0 && i < resolution)
                {
                    cverts[v] = verts[(j) + (i) * resolution];
                }
                else
                {
                    cverts[v] = new Vector3(j * increment + offset.x, randomize(new Vector2(j * increment + offset.x, i * increment + offset.y)), i * increment + offset.y); // Generate vertex
                }
                // Cells run from -1 to resolution-1 in each direction, giving (resolution+1)^2
                // cells that fill ctris exactly.
                if (j < resolution && i < resolution)
                {
                    ctris[t + 0] = (v + 0);
                    ctris[t + 1] = v + resolution + 2;
                    ctris[t + 2] = v + resolution + 2 + 1;
                    ctris[t + 3] = v + resolution + 2 + 1;
                    ctris[t + 4] = v + 1;
                    ctris[t + 5] = (v + 0);
                    t += 6;
                }
            }
        }
        // Holes are cut only into near tiles; distant tiles keep the full grid.
        if (!distant)
        {
            float dist = 0;
            float ndist;
            int closestIndex2 = 0;
            int closestIndex1 = 0;
            // Each group of four holeCoords is one footprint, and the corner at h+2 is the anchor
            // that the first pass searches for.
            for (int h = 0; h < holeCoords.Length; h += 4)
            {
                dist = float.MaxValue;
                v = 0;
                for (int i = 0; i < resolution; i++) // Foreach row
                {
                    for (int j = 0; j < resolution; j++) // Foreach column
                    {
                        // The last row and column are skipped so that the chosen vertex always has
                        // neighbours at +1 and +resolution.
                        if (j < resolution - 1 && i < resolution - 1) // If this is not the last column or last row
                        {
                            ndist = HorizontalSqrDist(verts[v], holeCoords[h + 2]);
                            if (ndist < dist)
                            {
                                dist = ndist;
                                closestIndex1 = v;
                                closestIndex2 = h;
                            }
                        }
                        v++;
                    }
                }
                // When the nearest vertex is close enough to the anchor, it and its right, upper
                // and upper-right neighbours are moved onto corners h+2, h+3, h and h+1, so that
                // cell takes the footprint's shape.
                if(dist < increment * 3)
                {
                    verts[closestIndex1] = holeCoords[closestIndex2 + 2];
                    verts[closestIndex1 + 1] = holeCoords[closestIndex2 + 3];
                    verts[closestIndex1 + resolution] = holeCoords[closestIndex2];
                    verts[closestIndex1 + resolution + 1] = holeCoords[closestIndex2 + 1];
                }
                // Second pass: a vertex inside the footprint snaps to its nearest corner, while a
                // vertex outside snaps only if a corner lies within sdist.
                v = 0;
                for (int i = 0; i < resolution; i++) // Foreach row
                {
                    for (int j = 0; j < resolution; j++) // Foreach column
                    {
                        dist = float.MaxValue;
                        closestIndex1 = -1;
                        if (InsideHole(verts[v], h))
                        {
                            for (int j2 = 0; j2 < 4; j2++)
                            {
                                ndist = HorizontalSqrDist(verts[v], holeCoords[h + j2]);
                                if (ndist < dist)
                                {
                                    dist = ndist;
                                    closestIndex2 = h + j2;
                                    closestIndex1 = v;
                                }
                            }
                        }
                        else
                        {
                            for (int j2 = 0; j2 < 4; j2++)
                            {
                                ndist = HorizontalSqrDist(verts[v], holeCoords[h + j2]);
                                if (ndist < dist && ndist < sdist)
                                {
                                    dist = ndist;
                                    closestIndex2 = h + j2;
                                    closestIndex1 = v;
                                }
                            }
                        }
                        // -1 means no corner qualified, and the vertex stays where it is.
                        if(closestIndex1 != -1)
                        {
                            verts[closestIndex1] = holeCoords[closestIndex2];
                        }
                        v++;
                    }
                }
                // Disables each triangle whose centroid falls inside this footprint. Triangles
                // already set to -1 are skipped because -1 cannot index verts.
                for (int j = 0; j < tris.Length;j+=3)
                {
                    if(tris[j] != -1)
                    {
                        if(InsideHole((verts[tris[j]]+ verts[tris[ j + 1]]+ verts[tris[j + 2]])/3,h))
                        {
                            tris[j] = -1;
                            tris[j + 1] = -1;
                            tris[j + 2] = -1;
                        }
                    }
                }
            }
        }
        
        // UVs repeat once per tile length and are taken from the final vertex positions, so
        // snapped vertices keep matching texture coordinates.
        rtile = 1f/ tileSize;
        for (int i = 0; i < verts.Length; i++)
        {
            uv[i] = new Vector2(rtile * verts[i].x, rtile * verts[i].z); // UV Based off of position of vertex
        }
        // Each unit face normal is added to all three of its vertices, so every vertex sums the
        // normals of the up to six triangles touching it, each weighted equally.
        Vector3[] vertexNormals = new Vector3[cverts.Length];
        for (int i = 0; i < ctris.Length; i += 3)
        {
            Vector3 normal = GetTriangleNormal(cverts[ctris[i + 0]], cverts[ctris[i + 1]], cverts[ctris[i + 2]]);
            vertexNormals[ctris[i + 0]] += normal;
            vertexNormals[ctris[i + 1]] += normal;
            vertexNormals[ctris[i + 2]] += normal;
        }
        // Copies only the inner resolution x resolution part of the padded sums into the output.
        for (int i = -1; i < resolution + 2; i++)
        {
            for (int j = -1; j < resolution + 2; j++)
            {
                int v2 = (j + 1) + (i + 1) * (resolution + 2);

                if (j >= 0 && j < resolution
                    && i >= 0 && i < resolution)
                {
                    int v1 = (j) + (i) * resolution;
                    normals[v1] = vertexNormals[v2];
                }
            }
        }
        // Normalised after the copy because the sums can be as long as the number of faces that
        // touch a vertex.
        for (int i = 0; i < normals.Length; i++)
        {
            normals[i] = normals[i].normalized;
        }
        for (int i = 0; i < resolution; i++) // Foreach row
        {
            for (int j = 0; j < resolution; j++) // Foreach column
            {
                int ij = j + i * resolution;
                // The colour uses the unsnapped grid position but the final height from verts.
                colors[ij] = LocalVertexColor(new Vector2(j * increment + offset.x, i * increment + offset.y), ij);
            }
        }
    }

    Color LocalVertexColor(Vector2 c, int i)
    {
        return VertexColor(c, verts[i].y);
    }

    /// <summary>
    /// Each channel is a soft mask: noise or height goes through InverseLerp, giving 0 below the
    /// first bound, 1 above the second and a linear value between; for example, n3 is 0.5 at height
    /// 2050.
    /// </summary>
    public Color VertexColor(Vector2 c, float h)
    {
        c.x += pos.x;
        c.y += pos.y;
        float frequency = 1000;
        // A fresh generator with the same seed gives the same three offsets on every call, so
        // colours line up across tiles and jobs.
        System.Random rnd = new System.Random(seed);
        Vector2 v1 = Rnv(rnd);
        Vector2 v2 = Rnv(rnd);
        Vector2 v3 = Rnv(rnd);
        float n1 = Noise(c, v1, frequency * 50, 1, 2, 0.3f, 0.25f);
        float n2 = Noise(c, v2, frequency * 50, 1, 2, 0.3f, 0.25f);
        float n3 = Mathf.InverseLerp(1600,2500, h);
        float n4 = Noise(c, v3, frequency * 20, 1, 2, 0.3f, 0.25f);
        n1 = Mathf.InverseLerp(0.55f, 0.65f, n1);
        n2 = Mathf.InverseLerp(0.3f, 0.4f, n2);
        n4 = Mathf.InverseLerp(0.6f, 0.8f, n4);
        return new Color(n1,n2,n3,n4);
    }

    /// <summary>
    /// Returns the unit normal from the cross product of two edges. Its sign follows the winding A,
    /// B, C, and a degenerate triangle gives a zero vector.
    /// </summary>
    public Vector3 GetTriangleNormal(Vector3 A, Vector3 B, Vector3 C)
    {
        return Vector3.Cross(B - A, C - A).normalized;
    }

    /// <summary>
    /// Rounds each component to the nearest multiple of 1/r; with r = 10, 1.234 becomes 1.2.
    /// </summary>
    public Vector3 RoundVector(Vector3 V, float r)
    {
        return new Vector3(math.round(V.x * r), math.round(V.y * r), math.round(V.z * r)) / r;
    }

    public float randomize(Vector2 c)
    {
        return randomize(c, true, true, true);
    }

    /// <summary>
    /// Works in pos-shifted coordinates. Four noise layers are summed, each scaled by a broad
    /// Landscape mask that decides where that layer applies. The generator is reseeded on every
    /// call, so the same c always gives the same height.
    /// </summary>
    public float randomize(Vector2 c, bool edgeOfTheWorld, bool alignToRoad, bool alignToBuilding)
    {
        c.x += pos.x;
        c.y += pos.y;
        float value = 0;
        System.Random rnd = new System.Random(seed);
        Vector2 v = Rnv(rnd);
        Vector2 pos2 = Rnv(rnd);
        value += Noise(c, pos2, 1000, 100, 2, 0.05f, 0.1f) * Landscape(c, v, 100000, 0.85f, 0.9f);
        Vector2 v2 = Rnv(rnd);
        Vector2 pos3 = Rnv(rnd);
        value += Noise(c, pos3, 10000, 875, 3, 0.05f, 0.1f) * Landscape(c, v2, 100000, 0.3f, 0.5f);
        Vector2 v3 = Rnv(rnd);
        Vector2 pos4 = Rnv(rnd);
        value += Noise(c, pos4, 3000, 250, 3, 0.05f, 0.1f) * Landscape(c, v3, 100000, 0.45f, 0.55f);
        Vector2 v4 = Rnv(rnd);
        Vector2 pos5 = Rnv(rnd);
        value += Noise(c, pos5, 10000, 2500, 4, 0.05f, 0.1f) * Landscape(c, v4, 100000, 0.5f, 0.7f);

        if (edgeOfTheWorld)
        {
            // Fades the height to 0 as |x| or |z| goes from edgeOfWorld-edgeOfWorldGradient to
            // edgeOfWorld; with an edge of 1000 and a gradient of 200, the factor is 1 inside 800,
            // 0.5 at 900 and 0 past 1000.
            lerp1 = Mathf.InverseLerp(edgeOfWorld, edgeOfWorld-edgeOfWorldGradient, Mathf.Abs(c.x));
            lerp2 = Mathf.InverseLerp(edgeOfWorld, edgeOfWorld-edgeOfWorldGradient, Mathf.Abs(c.y));
            value *= lerp1 * lerp2;
        }
        // Reset for each sample because the flag is a field shared across calls.
        BveryCloseToBuilding = false;
        if (alignToBuilding)
            value = AlignToBuilding(c, value);
        // The road pass runs after the building pass, so when both set the flag, the road's stored
        // value is the one returned.
        if (alignToRoad)
        {
            value = AlignToRoad(c, value);
            if(BveryCloseToBuilding)
                value = FveryCloseToBuilding;
        }
        return value;
    }

    /// <summary>
    /// Fractal sum: each octave samples Perlin noise at a fresh pseudo-random offset near pos,
    /// multiplying frequency by lacunarity and amplitude by persistence each step. Frequency
    /// divides c, so lacunarity below 1 makes later octaves finer; frequency 1000 with lacunarity
    /// 0.1 divides c by 1000, then by 100.
    /// </summary>
    public float Noise(Vector2 c, Vector2 pos, float frequency, float amplitude, int octaves, float persistence, float lacunarity)
    {
        float value = 0;
        float frequency2 = 1;
        float amplitude2 = 1;
        // Reseeded on every call, so each octave gets the same offset on every sample.
        System.Random rnd = new System.Random(seed);
        for (int i = 0; i < octaves; i++)
        {
            Vector2 pos2 = new Vector2(rnd.Next(-100000, 100000) * 0.00001f + pos.x, rnd.Next(-100000, 100000) * 0.00001f + pos.y);

            value += Noise(c, pos2, frequency * frequency2, amplitude * amplitude2);
            frequency2 *= lacunarity;
            amplitude2 *= persistence;
        }
        return value;
    }

    /// <summary>
    /// Frequency acts as a wavelength: c is divided by it, so larger values give broader features.
    /// The Perlin result, roughly 0 to 1, is scaled by amplitude.
    /// </summary>
    public float Noise(Vector2 c, Vector2 pos, float frequency, float amplitude)
    {
        return Mathf.PerlinNoise(pos.x + (c.x / frequency), pos.y + (c.y / frequency)) * amplitude;
    }

    /// <summary>
    /// Returns 0 where the broad noise is below minValue, 1 where it is above maxValue, and a
    /// linear value between; randomize uses it as a mask on each height layer.
    /// </summary>
    public float Landscape(Vector2 c, Vector2 pos, float frequency, float minValue, float maxValue)
    {
        return Mathf.InverseLerp(minValue, maxValue, Noise(c, pos, frequency, 1));
    }

    /// <summary>
    /// Each component is a multiple of 0.00001 in the range [-1, 1).
    /// </summary>
    public Vector2 Rnv(System.Random rnd)
    {
        return new Vector2(rnd.Next(-100000, 100000) * 0.00001f, rnd.Next(-100000, 100000) * 0.00001f);
    }

    /// <summary>
    /// Finds the nearest and second-nearest road points by squared horizontal distance, walking
    /// roadCoords in the runs from roadCoordLengths. Within the nearest road's range, the height
    /// goes from the road height back to the noise value as the sideways distance grows from half
    /// the range to the full range.
    /// </summary>
    public float AlignToRoad(Vector2 c, float value)
    {
        lastj = 0;
        closestin1 = -1;
        dist = float.MaxValue;
        for (int i = 0; i < roadCoordLengths.Length; i++)
        {
            for (j = lastj; j < lastj + roadCoordLengths[i]; j++)
            {
                dist2 = (c - new Vector2(roadCoords[j].x, roadCoords[j].z)).sqrMagnitude;
                if (dist2 < dist)
                {
                    closestDist1 = dist = dist2;
                    closestin1 = j;
                    closestRangein1 = i;
                }
            }
            lastj = j;
        }
        // The second search excludes only the nearest point's index, so the second point may
        // belong to another road.
        lastj = 0;
        closestin2 = -1;
        dist = float.MaxValue;
        for (int i = 0; i < roadCoordLengths.Length; i++)
        {
            for (j = lastj; j < lastj + roadCoordLengths[i]; j++)
            {
                if (j != closestin1)
                {
                    dist2 = (c - new Vector2(roadCoords[j].x, roadCoords[j].z)).sqrMagnitude;
                    if (dist2 < dist)
                    {
                        closestDist2 = dist = dist2;
                        closestin2 = j;
                        closestRangein2 = i;
                    }
                }
            }
            lastj = j;
        }

        // At least two road points are needed; with fewer, the noise value is returned unchanged.
        if (closestin1 != -1 && closestin2 != -1)
        {
            if(closestDist1 < roadRange[closestRangein1]*roadRange[closestRangein1])
            {
                closesth1 = roadCoords[closestin1].y;
                closesth2 = roadCoords[closestin2].y;
                c1 = new Vector2(roadCoords[closestin1].x, roadCoords[closestin1].z);
                c2 = new Vector2(roadCoords[closestin2].x, roadCoords[closestin2].z);

                // Sideways distance from the line through the two points. A factor of 0, reached
                // at or under half the range, keeps the road height; a factor of 1, reached at the
                // full range, leaves the noise value.
                lerpElhalvanyulas = Mathf.InverseLerp(roadRange[closestRangein1] * 0.5f, roadRange[closestRangein1],
                    project(c - c1, Vector2.Perpendicular(c2 - c1)));
                lerpTav = project(c - c1, Vector2.Perpendicular(c2 - c1));

                // The along-road fraction is a clamped, non-negative length; with the points 10
                // apart and c 4 units along, the road height is 40% of the way from closesth1 to
                // closesth2.
                value = math.lerp(
                math.lerp(
                closesth1,
                closesth2,
                Mathf.InverseLerp(0,
                                  (c1 - c2).magnitude,
                                  project(c - c1,
                                                (c2 - c1)))
                        )
                , value, lerpElhalvanyulas);
                // Within 4.5 units sideways, the ground is lowered by 0.1 and the result is
                // stored, so randomize returns it directly.
                if (lerpTav < 4.5f)
                {
                    value -= 0.1f;
                    BveryCloseToBuilding = true;
                    FveryCloseToBuilding = value;
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Checks buildings in order. Inside the inner squared radius x, the building's y is returned
    /// at once; between x and y, the height lerps from the building's height to the current value.
    /// With x 100, y 400 and a squared distance of 250, the result is halfway.
    /// </summary>
    public float AlignToBuilding(Vector2 c, float value)
    {
        for (int i = 0; i < buildingCoords.Length; i++)
        {
            buildingDist2 = (c - new Vector2(buildingCoords[i].x, buildingCoords[i].z)).sqrMagnitude;
            if(buildingDist2 < buildingRanges[i].x)
            {
                BveryCloseToBuilding = true;
                FveryCloseToBuilding = buildingCoords[i].y;
                return value = buildingCoords[i].y;
            }
            if (buildingDist2 < buildingRanges[i].y)
            {
                value = Mathf.Lerp(buildingCoords[i].y, value, Mathf.InverseLerp(buildingRanges[i].x, buildingRanges[i].y, buildingDist2));
            }
        }
        return value;
    }

    /// <summary>
    /// Distance in the x-z plane only, ignoring height.
    /// </summary>
    public float HorizontalSqrDist(Vector3 A, Vector3 B)
    {
        float xdiff = A.x - B.x;
        float ydiff = A.z - B.z;
        return xdiff * xdiff + ydiff * ydiff;
    }

    public float HorizontalDist(Vector3 a, Vector3 b)
    {
        return Mathf.Sqrt(HorizontalSqrDist(a, b));
    }

    /// <summary>
    /// Tests by areas: the quad splits into triangles (h,h+1,h+3) and (h,h+2,h+3), and p is inside
    /// when the four triangles from p to each edge sum to the same area within 0.2. A point outside
    /// makes that sum larger than the quad's area.
    /// </summary>
    public bool InsideHole(Vector3 p, int h)
    {
        return Mathf.Abs((Haromszogterulet(holeCoords[h], holeCoords[h + 1], holeCoords[h + 3])
                        + Haromszogterulet(holeCoords[h], holeCoords[h + 2], holeCoords[h + 3]))
                        - (Haromszogterulet(holeCoords[h], holeCoords[h + 1], p)
                        + Haromszogterulet(holeCoords[h + 1], holeCoords[h + 3], p)
                        + Haromszogterulet(holeCoords[h + 3], holeCoords[h + 2], p)
                        + Haromszogterulet(holeCoords[h + 2], holeCoords[h], p))) < .2f;
    }

    /// <summary>
    /// Area in the x-z plane by Heron's formula from the three side lengths, with the heights
    /// zeroed first.
    /// </summary>
    public float Haromszogterulet(Vector3 v1, Vector3 v2, Vector3 v3)
    {
        v1.y = 0;
        v2.y = 0;
        v3.y = 0;
        float a = (v1 - v2).magnitude;
        float b = (v2 - v3).magnitude;
        float c = (v3 - v1).magnitude;
        float sp = (a + b + c) * 0.5f;
        return Mathf.Sqrt(sp * (sp - a) * (sp - b) * (sp - c));
    }

    /// <summary>
    /// Length of a's component along b. It is never negative, so it gives distance but not side,
    /// and a zero b gives zero.
    /// </summary>
    public float project(Vector3 a, Vector3 b)
    {
        b = b.normalized;
        return (b * Vector3.Dot(a, b)).magnitude;
    }
}
