/*
 * Drives a Light's intensity from Perlin-noise channels. Each channel maps its noise sample
 * through thresholds into a value range, and the channels are combined by max, min or sum.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
public class lightdither : MonoBehaviour
{
    public Light light;
    public List<dither> dithers;
    public bool max;
    public bool min;
    /// <summary>
    /// Holds the noise sample during the loop, then is reused for the combined intensity.
    /// </summary>
    private float f;
    [Serializable]
    public class dither{
        public float offsetX;public float offsetY;
        /// <summary>
        /// The two speeds multiply, so the noise scroll rate is their product.
        /// </summary>
        public float speed;public float speed2;
        public float minThershold;public float maxThershold;
        public float minValue;public float maxValue;
        public float value;
        
    }
    void Start(){
        if(light==null&&GetComponent<Light>()!=null){light=GetComponent<Light>();}
        for(int i=0;i<dithers.Count;i++){
            // Random offsets make separate channels and lights sample different parts of the noise
            // field.
            dithers[i].offsetX=UnityEngine.Random.Range(0f,1f);
            dithers[i].offsetY=UnityEngine.Random.Range(0f,1f);
        }
    }
    void Update(){
        foreach(dither d in dithers){
            // Time.time is accumulated time, so the sample point moves steadily away from
            // offsetX.
            f= Mathf.PerlinNoise(d.offsetX+Time.time*d.speed*d.speed2, d.offsetY);
            if(f<d.minThershold){
                d.value=d.minValue;
            }else if(f>d.maxThershold){
                d.value=d.maxValue;
            }else{
                // Example with thresholds 0.3..0.7 and values 1..3: f=0.5 gives InverseLerp 0.5
                // and a value of 2. f=0.2 gives 1, and f=0.9 gives 3.
                d.value= Mathf.Lerp(d.minValue,d.maxValue,Mathf.InverseLerp(d.minThershold,d.maxThershold,f));
            }
        }
        // When both flags are set, max wins over min; with neither set, the channel values are
        // summed.
        if(max){
            // The max and min modes start from the first entry, so they need at least one dither.
            // The sum of an empty list is 0.
            f=dithers[0].value;
            for(int i=1;i<dithers.Count;i++){
                if(dithers[i].value>f){
                    f=dithers[i].value;
                }
            }
        }else if(min){
            f=dithers[0].value;
            for(int i=1;i<dithers.Count;i++){
                if(dithers[i].value<f){
                    f=dithers[i].value;
                }
            }
        }else{
            f=0;
            for(int i=0;i<dithers.Count;i++){
                f=f+dithers[i].value;
            }
        }
        
        light.intensity=f;
    }
}
