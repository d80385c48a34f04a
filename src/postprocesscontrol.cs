/*
 * Adjusts post-processing profiles every frame from user settings, time of day, where the
 * transform h looks, and how fast its root rigidbody moves. Start caches the depth-of-field,
 * motion blur, color grading and ambient occlusion settings, and later code uses them without null
 * checks. Update sets the LUT mode and saturation and turns AO off under XR. It also eases
 * depth-of-field focus toward a raycast distance and the shutter angle toward a speed-based value.
 * A coroutine sets color temperature once a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.XR;

public class postprocesscontrol : MonoBehaviour
{

    public LayerMask LM;

    public Transform h;

    public PostProcessProfile PMain;

    public PostProcessProfile P;

    public PostProcessProfile PDOF;

    public PostProcessProfile PTAVCSO;

    public float focusDistance;

    public float minFocusDistance;

    public float maxFocusDistance;

    public float nightFocusDistance;

    public float focusLerp;

    public float minFocusDistanceRay;

    public float maxFocusDistanceRay;

    public float daySaturation;

    public float nightSaturation;

    public float saturation;

    public float outcucc;

    public float shutter;

    public float minShutter;

    public float maxShutter;

    public float minSpeed;

    public float maxSpeed;

    public float shutterLerp;

    private DepthOfField dof;

    private MotionBlur mblur;

    private ColorGrading colorGrading;

    private ColorGrading colorGradingTavcso;

    private AmbientOcclusion ao;

    public Texture LutC64;

    public Texture LutSepia;

    public float[] TemperatureValues;

    /// <summary>
    /// These toggle the motion blur taken from PMain at Start. Update's shutter changes go to the
    /// one fetched from P each frame.
    /// </summary>
    public void MotionBlurOff()
    {
        mblur.enabled.value = false;
    }

    public void MotionBlurOn()
    {
        mblur.enabled.value = true;
    }

    private void Start()
    {
        // Each profile must contain its effect, because the cached references are dereferenced
        // later without checks.
        PDOF.TryGetSettings<DepthOfField>(out dof);
        PMain.TryGetSettings<MotionBlur>(out mblur);
        PMain.TryGetSettings<ColorGrading>(out colorGrading);
        PTAVCSO.TryGetSettings<ColorGrading>(out colorGradingTavcso);
        PMain.TryGetSettings<AmbientOcclusion>(out ao);
    }

    private void OnEnable()
    {
        // The coroutine is restarted on each enable, because disabling the component stops its
        // coroutines.
        StartCoroutine(SetWinter());
    }

    private IEnumerator SetWinter()
    {
        while (enabled)
        {
            yield return new WaitForSeconds(1f);
            if (mainscript.M == null)
            {
                yield break;
            }
            // The loop stops for good once mainscript.M is null. Otherwise temperature comes from
            // napszak.LerpFloat over TemperatureValues.
            colorGrading.temperature.value = mainscript.M.napszak.LerpFloat(TemperatureValues);
        }
    }

    private void Update()
    {
        // ILUT 0 uses HDR grading, while 1 and 2 switch to LDR with the C64 or sepia LUT. Any
        // other value leaves the last mode in place.
        if (settingsscript.s.S.ILUT == 0)
        {
            colorGrading.gradingMode.value = GradingMode.HighDefinitionRange;
            colorGradingTavcso.gradingMode.value = GradingMode.HighDefinitionRange;
        }
        else if (settingsscript.s.S.ILUT == 1)
        {
            colorGrading.gradingMode.value = GradingMode.LowDefinitionRange;
            colorGrading.ldrLut.value = LutC64;

            colorGradingTavcso.gradingMode.value = GradingMode.LowDefinitionRange;
            colorGradingTavcso.ldrLut.value = LutC64;
        }
        else if (settingsscript.s.S.ILUT == 2)
        {
            colorGrading.gradingMode.value = GradingMode.LowDefinitionRange;
            colorGrading.ldrLut.value = LutSepia;

            colorGradingTavcso.gradingMode.value = GradingMode.LowDefinitionRange;
            colorGradingTavcso.ldrLut.value = LutSepia;
        }

        if (settingsscript.s.S.BGrayscale)
        {
            colorGrading.saturation.value = -100f;
            colorGradingTavcso.saturation.value = -100f;
        }
        else
        {
            // saturation is computed further down, so this applies the previous frame's value.
            colorGrading.saturation.value = saturation;
            colorGradingTavcso.saturation.value = saturation;
        }
        if (XRSettings.enabled)
        {
            ao.enabled.value = false;
        }
        else
        {
            ao.enabled.value = true;
        }
        RaycastHit hitInfo;
        // Maps the hit distance to a focus distance, and InverseLerp clamps it to 0–1. With rays
        // 1–21, focus 2–10 and a hit at 11, t is 0.5 and focus is 6. No hit or no h gives
        // maxFocusDistance.
        if (h != null && Physics.Raycast(h.position, h.forward, out hitInfo, maxFocusDistanceRay, LM))
        {
            focusDistance = Mathf.Lerp(minFocusDistance, maxFocusDistance, Mathf.InverseLerp(minFocusDistanceRay, maxFocusDistanceRay, hitInfo.distance));
        }
        else
        {
            focusDistance = maxFocusDistance;
        }
        if (mainscript.M == null)
        {
            saturation = daySaturation;
        }
        else if (mainscript.M.napszak.este)
        {
            // At night, focus is capped at nightFocusDistance. During esteledik and reggeledik,
            // the cap moves between maxFocusDistance and nightFocusDistance by napszak.lerp, as
            // saturation does between day and night.
            focusDistance = Mathf.Clamp(focusDistance, minFocusDistance, nightFocusDistance);
            saturation = nightSaturation;
        }
        else if (mainscript.M.napszak.esteledik)
        {
            focusDistance = Mathf.Clamp(focusDistance, minFocusDistance, Mathf.Lerp(maxFocusDistance, nightFocusDistance, mainscript.M.napszak.lerp));
            saturation = Mathf.Lerp(daySaturation, nightSaturation, mainscript.M.napszak.lerp);
        }
        else if (mainscript.M.napszak.reggeledik)
        {
            focusDistance = Mathf.Clamp(focusDistance, minFocusDistance, Mathf.Lerp(nightFocusDistance, maxFocusDistance, mainscript.M.napszak.lerp));
            saturation = Mathf.Lerp(nightSaturation, daySaturation, mainscript.M.napszak.lerp);
        }
        else
        {
            saturation = daySaturation;
        }
        // Eases from the value already in the profile, so focus changes spread over frames. A
        // focusLerp times deltaTime of 1 or more snaps at once, since Lerp clamps.
        outcucc = Mathf.Lerp(dof.focusDistance.value, focusDistance, focusLerp * Time.deltaTime);
        dof.enabled.value = settingsscript.s.S.BDof;
        dof.focusDistance.value = outcucc;
        P.TryGetSettings<MotionBlur>(out MotionBlur settings);
        if (h != null && h.root.GetComponent<Rigidbody>() != null)
        {
            // Speed is turned from m/s into km/h by 3.6, so minSpeed and maxSpeed are in km/h. At
            // 10 m/s with a 0–72 range, the shutter lands halfway between minShutter and
            // maxShutter.
            shutter = Mathf.Lerp(minShutter, maxShutter, Mathf.InverseLerp(minSpeed, maxSpeed, h.root.GetComponent<Rigidbody>().velocity.magnitude * 3.6f));
        }
        else
        {
            shutter = minShutter;
        }
        // Eased from the current shutter angle, the same way focus is eased above.
        shutter = Mathf.Lerp(settings.shutterAngle.value, shutter, shutterLerp * Time.deltaTime);
        settings.shutterAngle.value = shutter;
    }
}
