/*
 * Upd switches each LED's material on or off by testing value against that LED's own inclusive
 * band.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
public class ledkijelzoscript : MonoBehaviour
{
    public List<led> leds;
    [Serializable]
    public class led{
        public Renderer r;
        public Material on;
        public Material off;
        public float minValue;
        public float maxValue;
        /// <summary>
        /// Example with a band of 2..5: a value of 6 lights the LED only when this is true.
        /// </summary>
        public bool stayOnAfterMaximum;//if the light goes above the highest treshold for this light should it turn off or stay on?
    }
    public string vname;
    public float multiplier;
    public float value;
    public float debouncegainlerp;
    public float minValue;//these are for validating
    public float maxValue;
    public bool clamp;
    public void Upd(){
        if(clamp){
            value=Mathf.Clamp(value,minValue,maxValue);
            // A NaN value passes through Clamp and fails this check, so it becomes 0. Inverted
            // bounds also land here: with min 10 and max 0, a value of 5 clamps to 10, fails the
            // check and becomes 0.
            if(!(value>=minValue&&value<=maxValue)){value=0;}
        }
        foreach(led led in leds){
            // Both band edges count as on. A value exactly equal to minValue or maxValue selects
            // the on material.
            if(value<led.minValue){
                led.r.material=led.off;
            }else if(value>led.maxValue){
                if(led.stayOnAfterMaximum){
                    led.r.material=led.on;
                }else{
                    led.r.material=led.off;
                }

            }else{
                led.r.material=led.on;
            }
            
        }
    }

}
