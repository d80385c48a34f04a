/*
 * Runs the game world through the engine stub and checks it: terrain tiles, roads, road buildings,
 * generated objects, recentering, the day clock, sandstorms, tumbleweeds, flyers, ambient sound
 * and the player's walking. Each test calls Game first, which resets the engine, plants a
 * DataFromMenu object with the seed and start car, loads the scene and steps frames. The later
 * helpers all read the static mainscript.M and generator singletons that Game leaves behind. Ready
 * and MovePlayer keep stepping frames until the terrain manager's wait flag clears. Seed checks
 * capture data from one Game call and compare it with a later call on the same or another seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// World generation and the running world, in the host's game scene entered from
// the menu (its DataFromMenu object carries the seed).
public class WorldTests
{
    /// <summary>
    /// The menu object must exist before LoadScene so the new scene can read seed and startcar.
    /// Engine.Reset comes first, so a second Game call inside one test starts a fresh game rather
    /// than stacking on the old one.
    /// </summary>
    static mainscript Game(int seed, int frames = 2)
    {
        Engine.Reset();
        Scenes.Register();
        DataFromMenuScript d = new GameObject("DataFromMenu").AddComponent<DataFromMenuScript>();
        d.seed = seed;
        d.startcar = itemdatabase.CarType.car01;
        SceneManager.LoadScene("SceneNewRandom");
        // The frames count lets a caller stop early. The world-start test passes 1 so it can set
        // StartObjsFix before the start step runs.
        Frames(frames);
        return mainscript.M;
    }

    /// <summary>
    /// Steps the engine n times; zero or a negative n steps nothing.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }

    /// <summary>Runs frames until the tiles around the player exist.</summary>
    static void Ready()
    {
        Frames(1);
        // The 300-frame cap keeps a stuck wait flag from looping forever, and the assertion below
        // turns that case into a failure.
        for (int i = 0; i < 300 && mainscript.M.terrainManager.wait; i++)
            Engine.Frame();
        Assert.False(mainscript.M.terrainManager.wait);
    }

    static TerrainGenerator TG => TerrainGenerator.TG;
    static TerrainGenerationSettings S => TerrainGenerationSettings.staticReference;

    /// <summary>
    /// Converts the generator's height at a point's x and z into scene y by adding
    /// mainWorld.coord.y, so it can be compared directly with transform positions; the point's own
    /// y is ignored.
    /// </summary>
    static float Ground(Vector3 w) => (float)(mainscript.M.mainWorld.coord.y + TG.GetTerrainHeightWorld(new Vector2(w.x, w.z), true, true, true));

    static void MovePlayer(Vector3 by)
    {
        // Ready runs after the move so the tiles around the new position exist before the caller
        // asserts anything.
        mainscript.M.player.transform.position += by;
        Ready();
    }

    /// <summary>
    /// Horizontal distance only; for example (3, 10, 4) against the origin gives 5.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;

    /// <summary>
    /// Returns null when no tile with d equal to 0 sits at that position, which is how the tests
    /// check that a tile was removed. Unity's Vector2 equality tolerates tiny float differences.
    /// </summary>
    static TerrainGenerator.tile Tile(Vector2 local) => TG.allterrains.FirstOrDefault(t => t.d == 0 && t.pos == local);

    [Fact]
    public void TilesAroundThePlayerHaveTheQueriedHeightsGoWhenFarAndFollowTheSeed()
    {
        Game(7);
        Ready();
        // The count of d-0 tiles around the player must be exactly the configured terrainNeeded.
        Assert.Equal(S.Terrain.terrainNeeded, TG.allterrains.Count(t => t.d == 0));
        // Only the first eight tiles are checked vertex by vertex, to keep the run short.
        foreach (TerrainGenerator.tile t in TG.allterrains.Where(t => t.d == 0).Take(8))
            foreach (Vector3 v in t.mesh.vertices)
            {
                // Mesh vertices are local to the tile's object, so they are moved to world space
                // before comparing with Ground.
                Vector3 w = t.g.transform.TransformPoint(v);
                Assert.True(Math.Abs(w.y - Ground(w)) < 0.01f, $"{w} {Ground(w)}");
            }
        // Captured now so the same tile can be compared after a fresh Game with the same seed.
        Vector3[] first = Tile(Vector2.zero).mesh.vertices;

        // Moving 2000 m on x must drop the tile at the origin and build one at (2000, 0).
        MovePlayer(new Vector3(2000f, 0f, 0f));
        Assert.Null(Tile(Vector2.zero));
        Assert.NotNull(Tile(new Vector2(2000f, 0f)));

        Game(7);
        Ready();
        Assert.Equal(first, Tile(Vector2.zero).mesh.vertices);
        Game(8);
        Ready();
        // Only heights are compared, because tile x and z come from the grid and would match for
        // any seed.
        Assert.NotEqual(first.Select(v => v.y), Tile(Vector2.zero).mesh.vertices.Select(v => v.y));
    }

    [Fact]
    public void TheRoadIsTheSameForASeedIsPlacedNearThePlayerAndFoundNearAPoint()
    {
        Game(7);
        roadGenScript r = S.roadGens[0];
        // Fingerprints each calculated segment as posX + posZ * 7; for example posX 3 and posZ 2
        // give 17. It is taken before Ready, so it reflects the calculation rather than placement.
        double[] path = r.roads.Take(r.calcNum).Select(c => c.posX + c.posZ * 7).ToArray();
        Ready();
        Frames(60);
        Assert.True(r.placedRoadCount > 0);
        // Every index listed in EzekenVanUt must have an object in roadList.
        Assert.All(r.EzekenVanUt, i => Assert.NotNull(r.roadList[i]));
        roadclass seg = r.roads[5];
        // Puts segment 5 in the same frame the tests use for tiles: road world2 coordinates plus
        // the segment offset, minus mainWorld.coord.
        Vector2 at = new Vector2((float)(r.world2.coord.x + seg.posX - mainscript.M.mainWorld.coord.x), (float)(r.world2.coord.z + seg.posZ - mainscript.M.mainWorld.coord.z));
        // 5 m off the segment lies inside the 100 m radius, so index 5 must be found; 5000 m off
        // must find nothing.
        Assert.Contains(5, TG.GetNearRoads(at + Vector2.right * 5f, 100f, 0));
        Assert.Empty(TG.GetNearRoads(at + Vector2.right * 5000f, 100f, 0));

        // The diagonal move is about 2828 m, and after 200 frames no road pieces may remain
        // placed.
        MovePlayer(new Vector3(2000f, 0f, -2000f));
        Frames(200);
        Assert.Equal(0, r.placedRoadCount);

        Game(8);
        // Another seed must change the fingerprint, and the same seed must reproduce it over the
        // same number of segments.
        Assert.NotEqual(path, S.roadGens[0].roads.Take(path.Length).Select(c => c.posX + c.posZ * 7).ToArray());
        Game(7);
        Assert.Equal(path, S.roadGens[0].roads.Take(path.Length).Select(c => c.posX + c.posZ * 7).ToArray());
    }

    [Fact]
    public void RoadBuildingsAreTheSameForASeedAndStandOnFlattenedGroundWithTheirStateSaved()
    {
        Game(7);
        roadBuildingScript rb = S.roadBuildingGeneration;
        // The tuples compare element by element, so position, rotation and type of the first 30
        // buildings must all match across the two games.
        var list = rb.buildings.Take(30).Select(b => (b.px, b.pz, b.ry, b.tipus)).ToList();
        Game(7);
        Ready();
        rb = S.roadBuildingGeneration;
        Assert.Equal(list, rb.buildings.Take(30).Select(b => (b.px, b.pz, b.ry, b.tipus)));

        roadBuildingScript.buildinginmemory b0 = rb.buildings[0];
        Vector3 at = new Vector3((float)(rb.road.world2.coord.x + b0.px), 0f, (float)(rb.road.world2.coord.z + b0.pz));
        // The player lands at the building's x and z plus 60 m on x, at y 0, which puts the
        // building close enough to be placed.
        MovePlayer(at - mainscript.M.player.transform.position + Vector3.right * 60f);
        Frames(20);
        GameObject g = rb.placedBuildings[0];
        Vector3 c = g.transform.position;
        float flat = g.GetComponent<terrainHeightAlignToBuildingScript>().flatRange;
        // Samples the centre and four points at 90% of flatRange along x and z; each must be level
        // with the building within 0.01.
        foreach (Vector3 o in new[] { Vector3.zero, Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward })
            Assert.True(Math.Abs(Ground(c + o * flat * 0.9f) - c.y) < 0.01f);
        float size = S.Terrain.tileSize;
        // Rounds the building's offset from mainWorld.coord to a multiple of tileSize to find its
        // tile; with a size of 100, an offset of 240 rounds to 200.
        TerrainGenerator.tile t = Tile(new Vector2(Mathf.Round((c.x - (float)mainscript.M.mainWorld.coord.x) / size) * size, Mathf.Round((c.z - (float)mainscript.M.mainWorld.coord.z) / size) * size));
        // The vertex nearest the building must also have been lowered or raised, so the mesh is
        // checked as well as the height query.
        Vector3 v = t.mesh.vertices.Select(x => t.g.transform.TransformPoint(x)).OrderBy(x => new Vector2(x.x - c.x, x.z - c.z).sqrMagnitude).First();
        Assert.Equal(c.y, v.y, 2);
        // The building's state is saved under its buildingscript.pos key.
        Assert.True(savedatascript.d.data.BuildingsRoad.ContainsKey(g.GetComponent<buildingscript>().pos));
    }

    [Fact]
    public void ObjectGeneratorsPlaceNearRemoveFarAndStopWhenOff()
    {
        Game(7);
        Ready();
        Frames(100);
        ObjectGenerationScript og = S.objGeneration;
        // Generated objects are found by the "Objects0" name prefix under the world, and their
        // count must equal objCount.
        List<GameObject> placed = mainscript.M.world.GetComponentsInChildren<Transform>().Where(x => x.name.StartsWith("Objects0")).Select(x => x.gameObject).ToList();
        Assert.True(og.objCount > 0);
        Assert.Equal(og.objCount, placed.Count);
        Assert.All(placed, p => Assert.True(Math.Abs(Ground(p.transform.position) - p.transform.position.y) < 0.01f));

        MovePlayer(new Vector3(2000f, 0f, 0f));
        Frames(100);
        // Destroyed Unity objects compare equal to null, so every object from the first place must
        // be gone.
        Assert.All(placed, p => Assert.True(p == null));
        // objCount stays above zero because the generator has placed objects around the new
        // position.
        Assert.True(og.objCount > 0);

        // With generate off, objCount drops to 0 within two frames and stays 0 even after a 1500 m
        // move.
        og.generate = false;
        Frames(2);
        Assert.Equal(0, og.objCount);
        MovePlayer(new Vector3(0f, 0f, 1500f));
        Frames(50);
        Assert.Equal(0, og.objCount);
    }

    [Fact]
    public void WorldStartPutsTheStartObjectsOnTheGroundAndKeepsOnlyTheChosenCar()
    {
        // Only one frame is run, so the start step has not run yet and the extra fix transform
        // below is still picked up.
        Game(7, 1);
        GameObject fix = new GameObject("fix");
        fix.transform.position = new Vector3(30f, 5f, 40f);
        S.StartObjsFix = new[] { fix.transform };
        Frames(2);
        Assert.True(S.started);
        // The fix object starts at y 5 and must be snapped to the ground height.
        Assert.Equal(Ground(fix.transform.position), fix.transform.position.y, 3);
        Assert.Equal(Ground(S.StartObjs[0].position), S.StartObjs[0].position.y, 3);
        Assert.True(S.StartCar01 != null && S.StartCar01.activeSelf);
        // With car01 chosen, the other start cars are destroyed and compare equal to null.
        Assert.True(S.StartCar02 == null && S.StartCar10k == null);
    }

    [Fact]
    public void RecenteringShiftsTheWorldBackAndTheGeneratedWorldStaysTheSame()
    {
        Game(7);
        // nemvissza is set for the 3000 m move and cleared afterwards; only after clearing is the
        // player expected back within 2500 m.
        mainscript.M.nemvissza = true;
        MovePlayer(new Vector3(3000f, 0f, 0f));
        Transform p = mainscript.M.player.transform;
        // Captures the player's position in world-local space, the ground relative to the world's
        // y, the tiles with their offsets, and a tumbleweed, so that all can be compared after the
        // shift.
        Vector3 local = mainscript.M.world.InverseTransformPoint(p.position);
        float ground = Ground(p.position) - mainscript.M.world.position.y;
        List<TerrainGenerator.tile> tiles = TG.allterrains.ToList();
        Vector3[] at = tiles.Select(t => t.g.transform.position - mainscript.M.world.position).ToArray();
        thumbleweedMain.s.Spawn(true);
        Transform weed = thumbleweedMain.s.weeds.Last().transform;

        mainscript.M.nemvissza = false;
        Vector3 weedAt = default;
        // Each pass records the weed's local position before stepping, so after the loop weedAt
        // holds its position from before the last frame. The 3000 m start guarantees at least one
        // pass.
        for (int i = 0; i < 150 && p.position.magnitude > 2500f; i++)
        {
            weedAt = mainscript.M.world.InverseTransformPoint(weed.position);
            Engine.Frame();
        }
        Assert.True(p.position.magnitude < 2500f);
        // The weed's world-local position moves less than 1 m across the frame that ended the
        // loop.
        Assert.True((mainscript.M.world.InverseTransformPoint(weed.position) - weedAt).magnitude < 1f);
        Vector3 moved = mainscript.M.world.InverseTransformPoint(p.position) - local;
        // A horizontal local change under 0.1 m means the world moved together with the player
        // rather than the player moving in it.
        Assert.True(new Vector2(moved.x, moved.z).magnitude < 0.1f, moved.ToString());
        Assert.Equal(ground, Ground(p.position) - mainscript.M.world.position.y, 2);
        // The tile list must equal the captured one, in the same order.
        Assert.Equal(tiles, TG.allterrains);
        for (int i = 0; i < tiles.Count; i++)
            Assert.True((tiles[i].g.transform.position - mainscript.M.world.position - at[i]).magnitude < 0.01f);
    }

    /// <summary>Puts the day's clock at t seconds (the developer's time scrub) and runs a step.</summary>
    static void Clock(napszakvaltakozas n, float t)
    {
        // The value passed is startTime moved by the gap between t and the time since level load;
        // for example, startTime 0, 5 s since load and t 60 pass 55.
        n.SetStartTime(t - Time.timeSinceLevelLoad + n.startTime);
        Frames(2);
    }

    [Fact]
    public void DayAndNightFollowTheClockLightTheLampsAtNightAndRunFasterAsleep()
    {
        mainscript m = Game(7);
        Ready();
        napszakvaltakozas n = m.napszak;
        // The lamp belongs to the first road piece listed in EzekenVanUt.
        kozlampa lamp = S.roadGens[0].roadList[S.roadGens[0].EzekenVanUt[0]].koz;
        float t0 = n.t;
        Frames(50);
        // Over 50 frames the clock must advance by about one unit, which is the baseline for the
        // sleep check at the end.
        Assert.InRange(n.t - t0, 0.9f, 1.1f);

        Clock(n, 60f);
        Assert.True(n.reggeledik);
        Clock(n, 400f);
        Assert.True(n.nappal);
        Assert.InRange(n.Sun.intensity, n.dayIntensity, n.noonIntensity);
        Assert.Equal(n.dayAmbient, RenderSettings.ambientLight.r, 3);
        Assert.Equal(n.LerpFloat(n.fogDensityDays) * m.DDS.fogModifier, RenderSettings.fogDensity, 5);
        (Color fog, float density, float ambient) day = (RenderSettings.fogColor, RenderSettings.fogDensity, RenderSettings.ambientLight.r);
        Assert.False(lamp.GLight.activeSelf);
        Clock(n, 700f);
        Assert.True(n.esteledik);
        Clock(n, 900f);
        Assert.True(n.este);
        Assert.Equal(n.nightIntensity, n.Sun.intensity, 3);
        Assert.Equal(n.nightAmbient, RenderSettings.ambientLight.r, 3);
        Assert.Equal(n.minExposure, n.exposure, 3); // the night sky as dark as dusk ends
        Assert.True(m.kozlampakSwitchedOn && lamp.GLight.activeSelf);
        // At night the fog is less red and denser, and the ambient light is darker.
        Assert.True(day.fog.r > RenderSettings.fogColor.r && day.density < RenderSettings.fogDensity && day.ambient > RenderSettings.ambientLight.r);

        // the developer's time scrub: the right arrow winds the clock on, the left one back
        m.menu.TBabfozelek.isOn = true;
        // The clock is read before each arrow is held, so each direction is measured separately.
        t0 = n.t;
        Input.SetKey(KeyCode.RightArrow, true);
        Frames(50);
        Input.SetKey(KeyCode.RightArrow, false);
        Assert.True(n.t - t0 > 10f);
        t0 = n.t;
        Input.SetKey(KeyCode.LeftArrow, true);
        Frames(50);
        Input.SetKey(KeyCode.LeftArrow, false);
        Assert.True(n.t < t0 - 10f);

        Clock(n, 100f);
        t0 = n.t;
        // Sleep ends 20 s ahead; during it, 50 frames must move the clock by more than 10, against
        // about 1 when awake.
        m.sleepEndTime = Time.time + 20f;
        m.sleeping = true;
        Frames(50);
        Assert.True(n.t - t0 > 10f);
    }

    [Fact]
    public void ASandstormComesAfterItsWaitFollowsTheGroundGrowsInItsBiomeAndPushesACrate()
    {
        mainscript m = Game(7);
        Ready();
        m.GSettings.biome = 1; // desert everywhere, the storm's own biome
        // lastTime is set to now with a 0.5 wait; 20 frames must be too early for a storm and 30
        // must be enough.
        m.sandStormSpawn.lastTime = Time.time;
        m.sandStormSpawn.nextTime = 0.5f;
        Frames(20);
        Assert.Null(UnityEngine.Object.FindObjectOfType<sandstormscript>());
        Frames(10);
        sandstormscript st = UnityEngine.Object.FindObjectOfType<sandstormscript>();
        Vector3 d = st.transform.position - m.player.transform.position;
        // The storm appears between 900 and 1100 m from the player horizontally.
        Assert.InRange(new Vector2(d.x, d.z).magnitude, 900f, 1100f);

        Rigidbody crate = UnityEngine.Object.Instantiate(itemdatabase.d.items[0], m.player.transform.position + new Vector3(-3f, 0.5f, 3f), Quaternion.identity).GetComponent<Rigidbody>();
        crate.GetComponent<tosaveitemscript>().FStart();
        Rigidbody heavy = Play.Spawn("devcrate", m.player.transform.position + new Vector3(-3f, 0.5f, -3f)).GetComponent<Rigidbody>();
        Frames(20);
        Vector3 at = crate.position, heavyAt = heavy.position;
        float life = st.life;
        // The storm is held still on the crate so it can be checked for grounding and growth.
        st.transform.position = at;
        st.speed = 0f;
        st.size = 1f; // a storm of the middle size (0.5 to 1.5)
        Frames(150);
        // The storm's y follows the terrain height at its x and z plus the world's y.
        Assert.Equal(m.world.position.y + TG.GetTerrainHeight(new Vector2(st.transform.position.x, st.transform.position.z), true, true, true), st.transform.position.y, 3);
        // In biome 1 the storm's life grows by more than 0.1 over 150 frames.
        Assert.True(st.life > life + 0.1f);
        // grown, it pushes by size and weight: the 20 kg crate slides and the 1 kg box (1 m) is blown along, neither flung off
        float fastest = 0f, heavyFastest = 0f;
        // Peak speeds are tracked over 1000 frames, so the check covers a single fast frame as
        // well as the end positions.
        for (int i = 0; i < 1000; i++) { Engine.Frame(); fastest = Mathf.Max(fastest, crate.velocity.magnitude); heavyFastest = Mathf.Max(heavyFastest, heavy.velocity.magnitude); }
        Assert.True(Flat(crate.position, at) > 0.5f);
        Assert.InRange(fastest, 1f, 35f);
        Assert.True(Flat(heavy.position, heavyAt) > 0.5f);
        Assert.InRange(heavyFastest, 0.1f, 10f);

        // Outside biome 1, life drops within five frames.
        m.GSettings.biome = 2;
        life = st.life;
        Frames(5);
        Assert.True(st.life < life);
    }

    [Fact]
    public void ATumbleweedSpawnsNearThePlayerAndIsSavedOnlyInsideWalls()
    {
        mainscript m = Game(7);
        Ready();
        thumbleweedMain.s.Spawn(true);
        thumbleweedMain.s.Spawn(true);
        Frames(2);
        thumbleweedScript[] w = UnityEngine.Object.FindObjectsOfType<thumbleweedScript>();
        Assert.Equal(2, w.Length);
        foreach (thumbleweedScript t in w)
        {
            Vector3 d = t.transform.position - m.player.transform.position;
            // Both weeds spawn at the spawner's radius from the player horizontally, to one
            // decimal.
            Assert.Equal(thumbleweedMain.s.radius, new Vector2(d.x, d.z).magnitude, 1);
        }
        Vector3 from = w[0].transform.position;
        Frames(50);
        Assert.True(Vector3.Dot(w[0].transform.position - from, thumbleweedMain.s.wind) > 0.5f); // it rolls with the wind
        // A 10 m box collider around the second weed, added to interiorCols, serves as walls.
        GameObject walls = new GameObject("walls");
        walls.transform.position = w[1].transform.position;
        BoxCollider c = walls.AddComponent<BoxCollider>();
        c.size = Vector3.one * 10f;
        m.interiorCols.Add(c);
        // The ids are read before Destroy, while the components still exist.
        int out0 = w[0].GetComponent<tosaveitemscript>().idInSave, in1 = w[1].GetComponent<tosaveitemscript>().idInSave;
        UnityEngine.Object.Destroy(w[0].gameObject);
        UnityEngine.Object.Destroy(w[1].gameObject);
        Frames(1);
        // After one frame only the weed inside the walls has its id in farStuff.
        Assert.False(savedatascript.d.data.farStuff.ContainsKey(out0));
        Assert.True(savedatascript.d.data.farStuff.ContainsKey(in1));
    }

    [Fact]
    public void AmbientSoundsFollowTheDayAndAFlyerFliesWithinItsRange()
    {
        mainscript m = Game(7);
        Ready();
        soundplayscript sp = GameObject.Find("StartArea").GetComponentInChildren<soundplayscript>();
        // Sets the clock, clears the source, then forces lastTime to -1000 each frame until a clip
        // is chosen. It returns null if none is chosen within 50 frames.
        AudioClip Heard(float t)
        {
            Clock(m.napszak, t);
            sp.SSource.Stop();
            sp.SSource.clip = null;
            for (int i = 0; i < 50 && sp.SSource.clip == null; i++) { sp.lastTime = -1000f; Engine.Frame(); } // the wait is over
            return sp.SSource.clip;
        }
        // Assert.Same checks identity: the first clip of clipsNappal at 400 and the first of
        // clipsEste at 900.
        Assert.Same(sp.clipsNappal[0], Heard(400f));
        Assert.Same(sp.clipsEste[0], Heard(900f));

        // a building's flyer spawn (forced, as on Halloween)
        buildingscript.RandomFlyerSpawn(true, false, m.player.transform.position, 20f, 0.3f, 5f, 15f);
        randomFlyer[] f = UnityEngine.Object.FindObjectsOfType<randomFlyer>();
        // At least five flyers appear; over 300 frames each must stay within its maxRangeFromStart
        // plus 2 m.
        Assert.True(f.Length >= 5);
        Vector3[] start = f.Select(x => x.transform.position).ToArray();
        float moved = 0f;
        for (int i = 0; i < 300; i++)
        {
            Engine.Frame();
            for (int j = 0; j < f.Length; j++)
            {
                float d = (f[j].transform.position - start[j]).magnitude;
                Assert.True(d < f[j].maxRangeFromStart + 2f);
                moved = Mathf.Max(moved, d);
            }
        }
        // At least one flyer must travel more than 3 m, and the engine must log no errors.
        Assert.True(moved > 3f);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Nearest vertex to a point, horizontally and in world space; the point's y is ignored.
    /// </summary>
    static Vector3 Vertex(TerrainGenerator.tile t, Vector3 near) => t.mesh.vertices.Select(x => t.g.transform.TransformPoint(x))
        .OrderBy(x => new Vector2(x.x - near.x, x.z - near.z).sqrMagnitude).First();

    [Fact]
    public void TileColoursAreTheQueriedColoursAndAFixedBiomeHoldsEverywhere()
    {
        mainscript m = Game(7);
        Ready();
        // the near tile whose colours vary most (the colour noise is coarse)
        TerrainGenerator.tile t = TG.allterrains.Where(x => x.d == 0).OrderBy(x => x.mesh.colors.Min(c => c.a)).First();
        Assert.True(t.mesh.colors.Min(c => c.a) < 0.98f);
        Vector3[] v = t.mesh.vertices;
        for (int i = 0; i < v.Length; i++)
        {
            Color a = t.mesh.colors[i], q = TG.GetTerrainColor(t.g.transform.TransformPoint(v[i]), true);
            // The summed channel difference between the mesh colour and GetTerrainColor at the
            // vertex must be under 0.002.
            Assert.True(Mathf.Abs(a.r - q.r) + Mathf.Abs(a.g - q.g) + Mathf.Abs(a.b - q.b) + Mathf.Abs(a.a - q.a) < 0.002f, $"{a} {q}");
        }
        // desert (1) is red, winter (2) blue, grass (3) neither; GetBiome answers 0, 1, 2
        Vector3 p = m.player.transform.position;
        for (int b = 1; b <= 3; b++)
        {
            m.GSettings.biome = b;
            // Checking 3000 m and 5000 m away as well shows the fixed biome is not local to the
            // player.
            Assert.Equal(b - 1, TG.GetBiome(p, true));
            Assert.Equal(b - 1, TG.GetBiome(p + new Vector3(3000f, 0f, -5000f), true));
        }
        m.GSettings.biome = 2;
        MovePlayer(new Vector3(2000f, 0f, 0f));
        // After choosing biome 2 and moving, the newly built tile's colours all have blue 1.
        Assert.All(Tile(new Vector2(2000f, 0f)).mesh.colors, c => Assert.Equal(1f, c.b));
    }

    [Fact]
    public void ABuildingBaseFlattensTheGroundWithinItsRangeBlendsToItsEdgeAndGoesWithIt()
    {
        Game(7);
        Ready();
        TerrainGenerator.tile t = Tile(Vector2.zero);
        // The base sits on a real vertex 30 m from the player in x and z, so mesh and query can
        // both be checked at that spot.
        Vector3 at = Vertex(t, mainscript.M.player.transform.position + new Vector3(30f, 0f, 30f));
        Vector3 mid = at + Vector3.right * 20f, far = at + Vector3.right * 50f;
        float g0 = at.y, gMid = Ground(mid), gFar = Ground(far);
        GameObject b = new GameObject("base");
        // The base is 7 m above the vertex, and yOffset adds 1 more, so the flat top is g0 + 8.
        b.transform.position = at + Vector3.up * 7f;
        terrainHeightAlignToBuildingScript flat = b.AddComponent<terrainHeightAlignToBuildingScript>();
        flat.flatRange = 10f;
        flat.blendRange = 30f;
        flat.yOffset = 1f;
        flat.FStart(false);
        Frames(2);
        float top = g0 + 8f;
        // 8 m out is within the 10 m flatRange, so it must be at the top height.
        Assert.Equal(top, Ground(at + Vector3.forward * 8f), 2);
        Assert.Equal(top, Vertex(t, at).y, 2);
        // At 20 m the ground lies strictly between its old height and the top, each bound with a
        // 0.01 margin.
        Assert.InRange(Ground(mid), Mathf.Min(gMid, top) + 0.01f, Mathf.Max(gMid, top) - 0.01f);
        // At 50 m both the query and the vertex keep their old heights.
        Assert.Equal(gFar, Ground(far), 3);
        Assert.Equal(gFar, Vertex(t, far).y, 2);

        UnityEngine.Object.Destroy(b);
        Frames(2);
        // Once the base is destroyed, the ground and the vertex return to g0.
        Assert.Equal(g0, Ground(at), 3);
        Assert.Equal(g0, Vertex(t, at).y, 2);
    }

    /// <summary>
    /// Sorting by x, then z, makes two lists comparable regardless of creation order.
    /// </summary>
    static List<Vector3> Objects() => mainscript.M.world.GetComponentsInChildren<Transform>().Where(x => x.name.StartsWith("Objects0"))
        .Select(x => mainscript.M.world.InverseTransformPoint(x.position)).OrderBy(x => x.x).ThenBy(x => x.z).ToList();

    /// <summary>Distance from a local point to the nearest point of the calculated road.</summary>
    static double RoadDist(Vector3 l)
    {
        // Measures only to segment points and their coords, not to the lines between them. With
        // calcNum 0 it returns the square root of double.MaxValue.
        roadGenScript r = S.roadGens[0];
        double best = double.MaxValue;
        for (int k = 0; k < r.calcNum; k++)
        {
            roadclass s = r.roads[k];
            // Offset from the point to the segment in the main world's frame; each coord is added
            // to it as a relative offset.
            double ox = r.world2.coord.x + s.posX - mainscript.M.mainWorld.coord.x - l.x, oz = r.world2.coord.z + s.posZ - mainscript.M.mainWorld.coord.z - l.z;
            best = Math.Min(best, ox * ox + oz * oz);
            foreach (coord c in s.coords)
                best = Math.Min(best, (ox + c.x) * (ox + c.x) + (oz + c.z) * (oz + c.z));
        }
        return Math.Sqrt(best);
    }

    [Fact]
    public void ObjectsLieWhereTheSeedSaysComeBackWithThePlayerAndKeepOffTheRoad()
    {
        Game(7);
        Ready();
        Frames(100);
        List<Vector3> a = Objects();
        Assert.NotEmpty(a);
        Assert.All(a, x => Assert.True(RoadDist(x) >= 40)); // seed 7 would put some within 40 m of the road
        // Going 2000 m away and back rebuilds the objects at exactly the same local positions.
        MovePlayer(new Vector3(2000f, 0f, 0f));
        Frames(100);
        MovePlayer(new Vector3(-2000f, 0f, 0f));
        Frames(100);
        Assert.Equal(a, Objects());

        Game(8);
        Ready();
        Frames(100);
        // Another seed gives a different object layout.
        Assert.NotEqual(a, Objects());
    }

    // A tumbleweed the game spawns rolls with the wind at a steady speed and is still near after 20 s
    [Fact]
    public void ATumbleweedRollsWithTheWindAtASteadySpeedAndIsStillNearAfter20s()
    {
        mainscript m = Game(7);
        Ready();
        thumbleweedMain.s.Spawn(false);
        Rigidbody w = thumbleweedMain.s.weeds.Last().GetComponent<Rigidbody>();
        // 250 frames let the speed settle before it is sampled; 750 more check that it stays
        // within 0.8 to 1.25 times that value.
        Frames(250);
        float v = w.velocity.magnitude;
        Frames(750);
        Assert.True(w != null);
        Assert.InRange(w.velocity.magnitude, v * 0.8f, v * 1.25f);
        // Horizontal direction must be within about 26 degrees of the wind (a dot product above
        // 0.9).
        Assert.True(Vector3.Dot(new Vector3(w.velocity.x, 0f, w.velocity.z).normalized, thumbleweedMain.s.wind) > 0.9f);
        Assert.True(Flat(w.position, m.player.transform.position) < m.DDS.ItemSpawnDist);
    }

    // The road building is an interior: the player walking in is inside and its outside sounds fall; a storm that
    // pushes him outside leaves him be in there
    [Fact]
    public void ThePlayerWalkingIntoTheRoadBuildingIsInsideAndTheStormSparesHimThere()
    {
        mainscript m = Game(7);
        Ready();
        roadBuildingScript rb = S.roadBuildingGeneration;
        fpscontroller p = m.player;
        // Same placement as the building test: 60 m off the first building on x, at y 0.
        MovePlayer(new Vector3((float)(rb.road.world2.coord.x + rb.buildings[0].px), 0f, (float)(rb.road.world2.coord.z + rb.buildings[0].pz)) - p.transform.position + Vector3.right * 60f);
        Frames(20);
        Transform b = rb.placedBuildings[0].transform;
        // At 9 m from the building on x, the player must not count as inside.
        p.transform.position = b.position + new Vector3(9f, 0.5f, 0f);
        Frames(50);
        Assert.False(p.interior);
        // Looking at the building at eye height and holding forward for 80 frames walks the player
        // in.
        Play.Look(b.position + Vector3.up * 1.6f);
        Play.Key(inputscript.IN.forward, true);
        Frames(80);
        Play.Key(inputscript.IN.forward, false);
        Frames(20);
        Assert.True(p.interior);
        Assert.Same(b.GetComponentInChildren<interiorscript>(), p.currentInterior);
        // Inside, the outside volume is lowered to defInteriorM.
        Assert.Equal(p.defInteriorM, p.outsideVolume, 2);

        m.GSettings.biome = 1;
        m.sandStormSpawn.lastTime = Time.time;
        m.sandStormSpawn.nextTime = 0.5f;
        Frames(30);
        sandstormscript st = UnityEngine.Object.FindObjectOfType<sandstormscript>();
        st.transform.position = p.transform.position;
        st.speed = 0f;
        st.size = 1.5f; // the biggest storm, which pushes a man standing in it
        Vector3 at = p.transform.position;
        Frames(300);
        // Inside, the big storm moves the player less than 5 cm in 300 frames.
        Assert.True(Flat(p.transform.position, at) < 0.05f);
        p.transform.position = b.position + new Vector3(12f, 0.5f, 0f);
        Frames(30);
        at = p.transform.position;
        Frames(300);
        // Placed 12 m out and settled for 30 frames, he is pushed more than 1 m.
        Assert.True(Flat(p.transform.position, at) > 1f);
    }

    // With Halloween's dates covering the day, a road building's start sends up a flock of flyers at the code's odds (65%)
    [Fact]
    public void OnHalloweenRoadBuildingsStartsSendUpFlyersAtTheCodesOdds()
    {
        mainscript.holidayDate[] dates = mainscript.holidayDates;
        try
        {
            // The first holiday range is widened to cover the whole year; the second is kept. The
            // finally block restores the static array for other tests.
            mainscript.holidayDates = new[] { new mainscript.holidayDate(1, 1, 12, 31), dates[1] };
            mainscript m = Game(7);
            Ready();
            int flocks = 0;
            for (int i = 0; i < 40; i++)
            {
                int before = UnityEngine.Object.FindObjectsOfType<randomFlyer>().Length;
                // i % 8 gives x from -105 to 105 and i / 8 gives z from -60 to 60 in 30 m steps;
                // for example, i 0 maps to (-105, 0, -60) and i 39 to (105, 0, 60).
                Vector3 at = m.player.transform.position + new Vector3((i % 8 - 3.5f) * 30f, 0f, (i / 8 - 2) * 30f); // each its own place in the save
                GameObject b = UnityEngine.Object.Instantiate(itemdatabase.d.buildings[0], at, Quaternion.identity);
                b.GetComponent<buildingscript>().FStart(0); // as the road's building generation starts it
                Frames(1);
                // Flyers are counted before and after, because earlier flocks stay when their
                // building is destroyed.
                int n = UnityEngine.Object.FindObjectsOfType<randomFlyer>().Length - before;
                Assert.True(n == 0 || n >= 5 && n < 30);
                if (n > 0) flocks++;
                UnityEngine.Object.Destroy(b);
            }
            // 20 to 32 flocks out of 40 is 50% to 80%, around the expected 26.
            Assert.InRange(flocks, 20, 32);
        }
        finally
        {
            mainscript.holidayDates = dates;
        }
    }

    // The player walks from the start onto the generated road, bent up its slope: he stands on the road's baked surface,
    // and his step sounds like road
    [Fact]
    public void ThePlayerWalksOntoTheRoadStandsOnItsBentSurfaceAndHisStepSaysRoad()
    {
        fpscontroller p = Play.Game();
        // Picks the road piece nearest the player horizontally.
        roadscript r = UnityEngine.Object.FindObjectsOfType<roadscript>().OrderBy(x => Flat(x.transform.position, p.transform.position)).First();
        Play.Look(r.bones[2].position + Vector3.up * 1.6f);
        Play.Key(inputscript.IN.forward, true);
        Frames(350);
        Play.Key(inputscript.IN.forward, false);
        Frames(20);
        // A 3 m ray cast down from 1 m above the player on the floor layer must hit that road's
        // mesh collider.
        Assert.True(Physics.Raycast(p.transform.position + Vector3.up, Vector3.down, out RaycastHit hit, 3f, mainscript.M.floorLayerMask));
        Assert.Same(r.meshCollider, hit.collider);
        Assert.Same(r.transform, p.grounded.T);
        // Standing more than 0.5 m above the road's origin shows the surface follows its bones
        // uphill.
        Assert.True(p.transform.position.y - r.transform.position.y > 0.5f, $"{p.transform.position}"); // the road climbs with its bones
        Assert.Equal(hit.point.y, p.transform.position.y, 1);
        // A forced step must start a source playing the clip named "step road".
        p.stepScript.Step(1f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name == "step road");
    }
}
