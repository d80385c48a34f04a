/*
 * Simulates an in-world radio worked by three knobs: volume, tuning and an AM/FM switch. Update
 * polls each knob's flags, changes v, currentTeker or amfm, and calls UpdValues. UpdValues turns
 * the dial position into the frequency FR, rewrites the knob labels and can send the state to
 * multiplayer. While the radio is on and the electronics output is above the light threshold,
 * SetRadio finds the channels nearest to FR and mixes channel audio against static by distance.
 * Otherwise all three sources are stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class radioscript : MonoBehaviour
{

    public tosaveitemscript tosave;
    public bool ON;
    public usablescript Bvolume;
    public usablescript Btune;
    public usablescript BChangeAMFM;

    public bool amfm;

    public float AMmin;

    public float AMmax;
 
    public float FMmin;

    public float FMmax;

    public float AMStep;

    public float FMStep;



    /// <summary>
    /// Dial position in 0..1. UpdValues maps it linearly across the current band's min..max, and
    /// Update uses it to place the needle between ST1 and ST2.
    /// </summary>
    public float currentTeker;

    public float FR;

    /// <summary>
    /// Volume in 0..1. Turning it down to zero switches the radio off, and turning it up from zero
    /// switches it on.
    /// </summary>
    public float v;

    public float vSpeed;

    public float turnVolume;

    public AudioSource SS;

    public AudioSource SC;

    public AudioSource SC2;



    public AudioClip Cturned;



    mainscript m;

    private void Start()
    {
        m = mainscript.M;
        UpdValues(false);
        SS.priority = (int)mainscript.AudioPriorities[5];

        SC.priority = (int)mainscript.AudioPriorities[5];

    }

    public void UpdValues(bool _multiUpd)
    {

        // FR is snapped to a multiple of the band step. For example, FMmin 88, FMmax 108, FMStep
        // 0.1 and currentTeker 0.5 give Lerp 98, which stays 98.0 after rounding.
        if (amfm)
            FR = Mathf.Round(Mathf.Lerp(AMmin, AMmax, currentTeker) / AMStep) * AMStep;
        else
            FR = Mathf.Round(Mathf.Lerp(FMmin, FMmax, currentTeker) / FMStep) * FMStep;




        // The label shows v times ten, so v 0.3 displays as 03.
        Bvolume.tuneValue = string.Format("{0}: {1:00}", ls.l.g(ls.w.volume), v*10);
        if (amfm)
            Btune.tuneValue = string.Format("{0} {1:000}", ls.l.g(ls.w.am), FR);
        else
            Btune.tuneValue = string.Format("{0} {1:00.0}", ls.l.g(ls.w.fm), FR);

        // Start passes false so the first label refresh is not broadcast; knob changes in Update
        // pass true.
        if (mainscript.M.multi && _multiUpd)
            SendMulti();
    }

    private void Update()
    {
        // Each flag is cleared with TuneReset before acting, so one knob event moves the value by
        // exactly one step.
        if (Bvolume.tunedDown)
        {
            Bvolume.TuneReset();
            v = Mathf.Clamp(v - vSpeed, 0, 1);

            if (v == 0 && ON)
                TurnRadio(false);

            UpdValues(true);
        }
        if (Bvolume.tunedUp)
        {
            Bvolume.TuneReset();
            v = Mathf.Clamp(v + vSpeed, 0, 1);
            if (v > 0 && !ON) 
                TurnRadio(true);

            UpdValues(true);
        }

        if (Btune.tunedUp)
        {
            Btune.TuneReset();
            // step is the dial fraction for one band step. FM 88..108 with a 0.1 step gives 200
            // steps, so step is 0.005. Rounding after Clamp keeps currentTeker on step positions.
            float step = amfm ? 1f / ((AMmax - AMmin) / AMStep) : 1f / ((FMmax - FMmin) / FMStep);
            currentTeker = Mathf.Round(Mathf.Clamp(currentTeker + step, 0, 1) / step) * step;
            UpdValues(true);
        }
        if (Btune.tunedDown)
        {
            Btune.TuneReset();
            float step = amfm ? 1f / ((AMmax - AMmin) / AMStep) : 1f / ((FMmax - FMmin) / FMStep);
            currentTeker = Mathf.Round(Mathf.Clamp(currentTeker - step, 0, 1) / step) * step;
            UpdValues(true);
        }
 
        if (BChangeAMFM != null && BChangeAMFM.turned)
        {
            BChangeAMFM.turned = false;


            // currentTeker is kept when the band changes, so FR is recomputed at the same dial
            // fraction in the other band.
            amfm = !amfm;

            
            mainscript.PlayClipAtPoint(Cturned,  SS.transform.position, turnVolume,true,mainscript.AudioPriorities[4]);

            UpdValues(true);
        }


        // Sound and lit materials need both ON and enough electronics output; below
        // lightTurnOffValue the radio acts as off even with ON set.
        if (ON && electronics.output > mainscript.lightTurnOffValue)
        {
            SetRadio();
            RS.material = SOn;
            RMutato.material =  MutatoOn;
        }
        else
        {
            if (SS.isPlaying)
                SS.Stop();
            if (SC.isPlaying)
                SC.Stop();
            if (SC2.isPlaying)
                SC2.Stop();

            RS.material = SOff;
            RMutato.material = MutatoOff;
        }

        TMutato.transform.position = Vector3.Lerp(ST1.position, ST2.position, currentTeker);

    }



    /// <summary>
    /// All volumes start at zero, so nothing is heard until SetRadio sets levels on a frame where
    /// the radio qualifies as on.
    /// </summary>
    public void TurnRadio(bool a) {
        SS.volume = 0;
        SC2.volume = 0;
        SC.volume = 0;
        if (a)
        {
            ON = true;
            SS.Play();
            SC.Play();
            SC2.Play();
        }
        else
        {
            ON = false;
            SS.Stop();
            SC.Stop();
            SC2.Stop();
        }


        mainscript.PlayClipAtPoint(Cturned, SS.transform.position, turnVolume, true, mainscript.AudioPriorities[4]);
    }

    public float staticVolume;
    public float channelVolume;
    public float channelVolume2;

    public Transform ST1;

    public Transform ST2;

    public Transform TMutato;

    public Material SOff;

    public Material SOn;

    public Material MutatoOff;

    public Material MutatoOn;

    public Renderer RS;

    public Renderer RMutato;

    public Transform DefMainObj;

    public electronicsscript electronics;

    private List<mainscript.radioCH> currentRadioCH;

    public void SetRadio()
    {
        // mini is the nearest channel index, and mini2 is the index that held the best slot before
        // it; -1 means none was found.
        int mini = -1;
        int mini2 = -1;
        float mindist = float.MaxValue;
        float mindist2 = float.MaxValue;
        currentRadioCH = amfm ? mainscript.M.radioChsAM : mainscript.M.radioChs;
        for (int n = 0; n < currentRadioCH.Count; n++)
        {
            float cdist = Mathf.Abs(currentRadioCH[n].FR - FR);
            if (cdist < mindist)
            {
                // When a closer channel is found, the previous best moves into the second slot.
                if (mini != -1)
                {
                    mindist2 = mindist;
                    mini2 = mini;
                }
                mindist = cdist;
                mini = n;

            }
        }
        // A new clip starts from time 0, and the drift check below then seeks it to the channel's
        // shared cTime.
        if (SC.clip != currentRadioCH[mini].currentClip)
        {
            SC.clip = currentRadioCH[mini].currentClip;
            SC.time = 0;
        }
        // Seeks only when drift exceeds 0.5 s, so the source is not seeked every frame. A cTime
        // past the clip's end is clamped to 0.1 s before the end.
        if (Mathf.Abs(SC.time - currentRadioCH[mini].cTime) > 0.5f && SC.clip != null)
        {
            if (currentRadioCH[mini].cTime < SC.clip.length)
                SC.time = currentRadioCH[mini].cTime;
            else
                SC.time = SC.clip.length - 0.1f;
        }


        // InverseLerp(threshold, 0, dist) is 1 at distance 0 and 0 at or beyond the threshold. For
        // example, threshold 2 and distance 0.5 give 0.75, which is then scaled by the electronics
        // output.
        channelVolume = Mathf.InverseLerp(amfm ? mainscript.M.FRTAM : mainscript.M.FRTFM, 0, mindist) * electronics.output;

        // Static takes the remainder, so static grows as the dial moves off a station.
        staticVolume = 1 - channelVolume;

        channelVolume2 = Mathf.InverseLerp(amfm ? mainscript.M.FRTAM : mainscript.M.FRTFM, 0, mindist2) * electronics.output;

        SS.volume = Mathf.Lerp(0,staticVolume,v);
        // Custom channels play at half of channelVolume; the others are scaled by the channel's
        // own currentVolume.
        if (currentRadioCH[mini].custom)
            SC.volume = Mathf.Lerp(0, channelVolume*0.5f, v);
        else
            SC.volume = Mathf.Lerp(0, channelVolume, v) * currentRadioCH[mini].currentVolume;

        // The second source plays only when a second candidate exists; otherwise it is muted.
        if (mini2 != -1)
        {

            if (SC2.clip != currentRadioCH[mini2].currentClip)
            {
                SC2.clip = currentRadioCH[mini2].currentClip;
                SC2.time = 0;
            }
                if (SC2.clip != null)
                {
                if (Mathf.Abs(SC2.time - currentRadioCH[mini2].cTime) > 0.5f)
                {
                    if (currentRadioCH[mini2].cTime < SC2.clip.length)
                        SC2.time = currentRadioCH[mini2].cTime;
                    else
                        SC2.time = SC2.clip.length - 0.1f;
                }
                    if (currentRadioCH[mini2].custom)
                        SC2.volume = Mathf.Lerp(0, channelVolume2*0.5f, v);
                    else
                        SC2.volume = Mathf.Lerp(0, channelVolume2, v);
                }
                if (!SC2.isPlaying && SC2.clip != null)
                    SC2.Play();
        }
        else
        {            
            SC2.volume = 0;
        }

        // Restarts the static and main sources if anything stopped them while the radio is on.
        if (!SS.isPlaying)
            SS.Play();
        if (!SC.isPlaying)
            SC.Play();
    }
        

    

    public void SendMulti() {

        // Sends the save id together with the on state, volume, dial position and band.
        sns.s.SRadio(tosave.idInSave, ON, v, currentTeker, amfm);
    }


}
