/*
 * Adds each camera to mainscript.M.Cams in Start and removes it on destroy, and applies
 * post-processing settings through FUpd, which Start runs. Before rendering, a camera with
 * updMirrors set asks mainscript to update mirrors from its eye position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class camscript : MonoBehaviour{
	public bool updMirrors;
	public bool dontAffect;
	public bool mirror;
	public bool distantCamera;
	public bool skyCamera;
	public Camera cam;
	public Camera pcam;
	public postprocessingscript[]postprocessing;
	public postprocessingscript depth;
	public postprocessingscript heathaze;
	camscript selected;
	public void FUpd(){
		foreach(var E in postprocessing){
			E.FStart();
		}
		if(depth!=null){
			depth.FStart();
		}
		if(heathaze!=null)heathaze.enabled=settingsscript.s.S.BHeatHaze;
	}
    void Start(){
		cam=GetComponent<Camera>();
		mainscript.M.Cams.Add(this);
		FUpd();
    }
	void OnDestroy(){
		mainscript.M.Cams.Remove(this);
	}
	void OnPreRender(){
		if(updMirrors){
			if(XRSettings.enabled){
				// With XR on, each eye sits half the stereo separation along the camera's right
				// axis; for example, a separation of 0.064 puts the left eye 0.032 units to the
				// left.
				switch(cam.stereoActiveEye){
					case Camera.MonoOrStereoscopicEye.Left:
					mainscript.M.MirrorsUpdate(cam.transform.position+cam.transform.right*cam.stereoSeparation*-0.5f);
					break;
					case Camera.MonoOrStereoscopicEye.Right:
					mainscript.M.MirrorsUpdate(cam.transform.position+cam.transform.right*cam.stereoSeparation*0.5f);
					break;
					case Camera.MonoOrStereoscopicEye.Mono:
					mainscript.M.MirrorsUpdate(cam.transform.position);
					break;
				}
			}else{
				mainscript.M.MirrorsUpdate(cam.transform.position);
			}
		}
	}
}
