/*
 * Makes one canvas copy another's render mode, sorting order, size, scaler settings and transform,
 * so that the target draws just in front of the source. Start caches the RectTransforms and
 * CanvasScalers of the two canvases set in the inspector. MimicToMain instead takes the source
 * from whichever menu singleton exists, caches those components again, then copies. Mimic reads
 * that cache, so it needs one of these two calls first, with both canvases set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasMimic : MonoBehaviour{
    public Canvas sourceCanvas;
    public Canvas targetCanvas;
    private RectTransform targetRectTransform;
    private RectTransform sourceRectTransform;
    private CanvasScaler targetScaler;
    private CanvasScaler sourceScaler;
    void Start(){
        if(targetCanvas==null||sourceCanvas==null)return;
        targetRectTransform=targetCanvas.GetComponent<RectTransform>();
        sourceRectTransform=sourceCanvas.GetComponent<RectTransform>();
        targetScaler=targetCanvas.GetComponent<CanvasScaler>();
        sourceScaler=sourceCanvas.GetComponent<CanvasScaler>();
    }
    public void MimicToMain(Canvas _target){
		if(mainmenuscript.mainmenu!=null){
			sourceCanvas=mainmenuscript.mainmenu.Canvas.GetComponent<Canvas>();
		}else if(mainscript.M!=null){
			sourceCanvas=mainscript.M.menu.canv;
		}
        targetCanvas=_target;
        if(targetCanvas==null||sourceCanvas==null)return;
        targetRectTransform=targetCanvas.GetComponent<RectTransform>();
        sourceRectTransform=sourceCanvas.GetComponent<RectTransform>();
        targetScaler=targetCanvas.GetComponent<CanvasScaler>();
        sourceScaler=sourceCanvas.GetComponent<CanvasScaler>();
		Mimic();
	}
    public void Mimic(){
        targetCanvas.renderMode=sourceCanvas.renderMode;
        // One above the source's order, so the target draws on top when both canvases share a
        // sorting layer.
        targetCanvas.sortingOrder=sourceCanvas.sortingOrder+1;
        targetRectTransform.sizeDelta=sourceRectTransform.sizeDelta;
        // Scaler settings are copied only when both canvases have a CanvasScaler, and only for
        // these two modes; a ConstantPhysicalSize source leaves the target scaler as it was.
        if(targetScaler != null && sourceScaler != null){
            if(sourceScaler.uiScaleMode==CanvasScaler.ScaleMode.ScaleWithScreenSize){
                targetScaler.uiScaleMode=CanvasScaler.ScaleMode.ScaleWithScreenSize;
                targetScaler.referenceResolution=sourceScaler.referenceResolution;
                targetScaler.matchWidthOrHeight=sourceScaler.matchWidthOrHeight;
                targetScaler.screenMatchMode=sourceScaler.screenMatchMode;
            }else if(sourceScaler.uiScaleMode==CanvasScaler.ScaleMode.ConstantPixelSize){
                targetScaler.uiScaleMode=CanvasScaler.ScaleMode.ConstantPixelSize;
                targetScaler.scaleFactor=sourceScaler.scaleFactor;
            }
        }
        // Shifts the target 0.0025 units along the source's negative forward axis, so the two
        // canvases do not lie in exactly the same plane.
        targetCanvas.transform.position=sourceCanvas.transform.position+sourceCanvas.transform.forward*-0.0025f;
		targetCanvas.transform.rotation=sourceCanvas.transform.rotation;
		targetCanvas.transform.localScale=sourceCanvas.transform.localScale;
    }
}
