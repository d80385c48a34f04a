/*
 * Lays a road over the terrain in a single frame. Update first drops the current road piece to the
 * terrain height plus heightAboveSand. Then, for each road element, it bends that piece's bones to
 * follow the ground and instantiates the next roadPrefab at the piece's nr transform, which
 * becomes the piece to work on next.
 */
using UnityEngine;

public class RoadGenerationJob : Unity.Jobs.IJob
{
    public int seed, prevNum;
    public void Execute()
    {

    }
}

public class roadGenerationScript : MonoBehaviour
{
    public GameObject[] gRoads;
    public testtexturedrawscript draw;

    public int lengthInKm;
    public float scale;
    public GameObject roadPrefab;
    public roadscript rscript;

    public enum roadType {road, bridge, tunnel}
    public enum roadCondition {uj, used, middle, old, worn}

    public class roadDataClass
    {
        public roadCondition condition;
        public roadType type;
    }

    float angle;
    public bool Bstart;
    public TerrainGenerationSettings settings;


    public int lengthInRoadElements;
    int getnoisefrom;
    float angle2, dif;

    int startNoise;
    float starTime;

    public roadGenScript newRoadGenScript;

    public void RoadsInit()
    {
        
    }

    private void Start()
    {
        // Each element counts as 0.2 km, so 2 km gives 10 elements; the int cast drops any
        // fraction.
        lengthInRoadElements = (int)(lengthInKm / 0.2f);
    }

    private void Update()
    {
        // Bstart is cleared inside the loop below, so after at least one element is built, later
        // frames return here until Bstart is set again.
        if (!Bstart || draw.refresh) return;
        starTime = Time.realtimeSinceStartup;

        Vector3 v = settings.world.InverseTransformPoint(rscript.transform.position);
        rscript.transform.position = new Vector3(rscript.transform.position.x, TerrainGenerator.TG.GetTerrainHeight(new Vector2(v.x, v.z), false, true, false) + rscript.heightAboveSand, rscript.transform.position.z);
       
        for (int a = 0; a < lengthInRoadElements; a++)
        {
            // False on every pass after the first, where the newly spawned piece gets its first
            // bone reset to zero rotation.
            if (!Bstart)
            {
                rscript.bones[0].transform.localEulerAngles = Vector3.zero;

                getnoisefrom += 1;
            }
            Bstart = false;
            // Bstart was just cleared, so this always starts at bone 1, and bone 0 keeps its
            // current rotation.
            for (int j = Bstart ? 0 : 1; j < rscript.bones.Length; j++)
            {
                v = settings.world.InverseTransformPoint(rscript.bones[j].position + (rscript.bones[j].transform.TransformDirection(rscript.boneForward) * rscript.boneLength));
                // Computed before dif is updated, so the z angle comes from the previous bone's
                // height difference, or the previous frame's value for the first bone.
                angle2 = mainscript.TurnAngle(dif, rscript.boneLength, rscript.maxAngleHorizontal);
                getnoisefrom += 1;
                v = settings.world.InverseTransformPoint(rscript.bones[j].position + (rscript.bones[j].transform.TransformDirection(rscript.boneForward) * rscript.boneLength));
                dif = v.y - (TerrainGenerator.TG.GetTerrainHeight(new Vector2(v.x, v.z), false, true, false) + rscript.heightAboveSand);

                angle = mainscript.TurnAngle(dif, rscript.boneLength, rscript.maxAngleVertical);
                rscript.bones[j].transform.localEulerAngles = new Vector3(angle, 0, angle2);
            }
            rscript = Instantiate(roadPrefab, rscript.nr.position, rscript.nr.rotation).GetComponent<roadscript>();
        }
        
        Debug.Log("CLOG road completed in: " + ((Time.realtimeSinceStartup-starTime)*1000) + " ms");
    }
}
