/*
 * Gives every camera in cD a left-eye and right-eye clone and sets them up for one stereo mode:
 * anaglyph, side-by-side in either eye order, or depth. FStart builds the clones once. Upd calls
 * FStart itself, then on every call re-copies each source camera into its clones, shifts them
 * sideways by half the eye separation and applies the mode's viewports, render textures and UI
 * cameras. The player camera is switched off whenever the mode is not disabled. UpdFov and
 * UpdOnlyIPD change the clones in place without a full Upd, and UpdCanv moves the menu canvas
 * between overlay and a stereo-friendly placement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class S3DCamsHandlerScript : MonoBehaviour
{
    /// <summary>
    /// In side-by-side and depth modes the menu canvas copies this transform's parent, position and
    /// rotation, and takes its plane distance from its local z.
    /// </summary>
    public RectTransform worldUI;

    /// <summary>
    /// Normalized viewport rects: both eyes use FRect in anaglyph, and LRect and RRect split the
    /// screen in the other modes, swapped for sbsRL.
    /// </summary>
    public Rect FRect, LRect, RRect;
    public camscript UICamL;
    public camscript UICamR;
    /// <summary>
    /// cL[i] and cR[i] are clones of cD[i]. Upd(List, float) depends on this index match when it
    /// copies settings from cD[i].
    /// </summary>
    public List<camscript> cD;
    public List<camscript> cL = new List<camscript>();
    public List<camscript> cR = new List<camscript>();

    public Camera anaglyphCam;
    public RenderTexture RL, RR;
    public Material anaglyphMaterial;

    public m3DType tip;
    /// <summary>
    /// Each clone sits at half of cIPD from its source, so IPD 0.064 puts the left eye at local x
    /// -0.032 and the right eye at +0.032.
    /// </summary>
    public float IPD, cIPD;

    bool started = false;

    public void FStart()
    {
        if(started)
        {
            return;
        }
        started = true;

        for (int i = 0; i < cD.Count; i++)
        {
            // Each clone is created under the source's parent and then re-parented to the source,
            // so its localPosition becomes a pure eye offset from the source camera.
            cL.Add(Instantiate(cD[i].gameObject, cD[i].transform.position, cD[i].transform.rotation, cD[i].transform.parent).GetComponent<camscript>());
            cR.Add(Instantiate(cD[i].gameObject, cD[i].transform.position, cD[i].transform.rotation, cD[i].transform.parent).GetComponent<camscript>());

            cL[cL.Count - 1].transform.parent = cD[i].transform;
            cR[cR.Count - 1].transform.parent = cD[i].transform;

            // Cloning copies any AudioSource, so both clones remove theirs and only the source
            // keeps one.
            AudioSource A = cL[cL.Count - 1].GetComponent<AudioSource>();
            if (A)
            {
                Destroy(A);
            }

            A = cR[cR.Count - 1].GetComponent<AudioSource>();
            if (A)
            {
                Destroy(A);
            }

            // Each clone's makeinvisible component gets the source's component added to its
            // parentScript list.
            makeinvisible M = cD[i].GetComponent<makeinvisible>();
            makeinvisible MM;
            if (M != null)
            {
                MM = cL[cL.Count - 1].GetComponent<makeinvisible>();
                if (MM != null)
                {
                    MM.parentScript.Add(M);
                }

                MM = cR[cR.Count - 1].GetComponent<makeinvisible>();
                if (MM != null)
                {
                    MM.parentScript.Add(M);
                }
            }

            // The clones' setsubshaderplayercamscript components are registered in the source
            // component's same list.
            setsubshaderplayercamscript SS = cD[i].GetComponent<setsubshaderplayercamscript>();
            if (SS != null)
            {
                setsubshaderplayercamscript SSS = cL[cL.Count - 1].GetComponent<setsubshaderplayercamscript>();
                if (SSS != null)
                {
                    SS.same.Add(SSS);
                }

                SSS = cR[cL.Count - 1].GetComponent<setsubshaderplayercamscript>();
                if (SSS != null)
                {
                    SS.same.Add(SSS);
                }
            }
        }

        // Once the clones exist, the canvas is laid out for the current mode with the menu treated
        // as closed.
        UpdCanv(false);
    }

    public void Upd()
    {
        FStart();

        cIPD = IPD;

        // Both textures are rebuilt, each with a 24-bit depth buffer, when either is missing or
        // its size differs from the current display resolution. The old texture is released first,
        // and the material is pointed at the new one.
        if ((RR == null) || (RR.width!=Screen.currentResolution.width) || (RR.height!=Screen.currentResolution.height) ||
            (RL == null) || (RL.width != Screen.currentResolution.width) || (RL.height != Screen.currentResolution.height))
        {
            if (RR != null)
            {
                RR.Release();
            }
            RR = new RenderTexture(Screen.currentResolution.width, Screen.currentResolution.height, 24);
            anaglyphMaterial.SetTexture("_MainTexR", RR);

            if (RL != null)
            {
                RL.Release();
            }
            RL = new RenderTexture(Screen.currentResolution.width, Screen.currentResolution.height, 24);
            anaglyphMaterial.SetTexture("_MainTexL", RL);
        }

        // Every mode-specific setting is cleared first: UI cameras off, anaglyph camera off, no
        // target textures and right-eye depth off. The switch below then turns on only what the
        // chosen mode needs, so nothing left over from the previous mode survives.
        UICamL.gameObject.SetActive(false);
        UICamR.gameObject.SetActive(false);

        // Each clone's CopyFrom also copies the source's rect and target texture, which is why
        // rects and target textures are set again after this call.
        Upd(cL, -cIPD * 0.5f);
        Upd(cR, cIPD * 0.5f);

        anaglyphCam.gameObject.SetActive(false);
        SetRT(cL, null);
        SetRT(cR, null);

        foreach (var i in cR)
        {
            if (i.depth != null)
            {
                i.depth.enabled = false;
            }
        }

        switch (tip)
        {
            case m3DType.anaglyph:

                anaglyphCam.gameObject.SetActive(true);
                foreach(var i in cL)
                {
                    i.cam.rect = FRect;
                }
                foreach (var i in cR)
                {
                    i.cam.rect = FRect;
                }

                SetRT(cL, RL);
                SetRT(cR, RR);

                break;
            case m3DType.sbsLR:

                foreach (var i in cL)
                {
                    i.cam.rect = LRect;
                }
                foreach (var i in cR)
                {
                    i.cam.rect = RRect;
                }

                UICamL.gameObject.SetActive(true);
                UICamR.gameObject.SetActive(true);
                break;
            case m3DType.sbsRL:

                foreach (var i in cL)
                {
                    i.cam.rect = RRect;
                }
                foreach (var i in cR)
                {
                    i.cam.rect = LRect;
                }

                UICamL.gameObject.SetActive(true);
                UICamR.gameObject.SetActive(true);
                break;
            // The depth mode places both clones back on the source (offset 0). The left half shows
            // the plain view and the right half shows the right clone with its depth component
            // enabled. Only UICamL is turned on.
            case m3DType.depth:

                Upd(cL, 0);
                Upd(cR, 0);

                foreach (var i in cL)
                {
                    i.cam.rect = LRect;
                }
                foreach (var i in cR)
                {
                    i.cam.rect = RRect;
                    if (i.depth != null)
                    {
                        i.depth.enabled = true;
                    }
                }

                UICamL.gameObject.SetActive(true);
                break;
        }

        // In disabled mode no case above runs, so the clones keep the rects copied from their
        // sources and are simply deactivated.
        if (tip == m3DType.disabled)
        {
            mainscript.M.player.Cam.enabled = true;

            foreach (var i in cL)
            {
                i.gameObject.SetActive(false);
            }
            foreach (var i in cR)
            {
                i.gameObject.SetActive(false);
            }
        }
        else
        {
            mainscript.M.player.Cam.enabled = false;

            foreach (var i in cL)
            {
                i.gameObject.SetActive(true);
            }
            foreach (var i in cR)
            {
                i.gameObject.SetActive(true);
            }
        }

        // The UI cameras copy the viewport of the first clone. Both lists must therefore hold at
        // least one camera.
        UICamL.cam.rect = cL[0].cam.rect;
        UICamR.cam.rect = cR[0].cam.rect;
    }

    /// <summary>
    /// Only x is written, so y and z keep their previous value.
    /// </summary>
    public Vector3 offset;
    /// <summary>
    /// Copies each source camera into its clone and sets the clone's local x offset. A clone
    /// flagged distantCamera renders only when the BFarTerrain setting is on. Every other clone is
    /// enabled, which replaces the false set just before.
    /// </summary>
    public void Upd(List<camscript> C, float _offset)
    {
        offset.x = _offset;

        for (int i = 0; i < C.Count; i++)
        {
            C[i].cam.CopyFrom(cD[i].cam);
            C[i].transform.localPosition = offset;
            C[i].cam.enabled = false;

            if (C[i].distantCamera)
            {
                C[i].cam.enabled = settingsscript.s.S.BFarTerrain;
            }
            else
            {
                C[i].cam.enabled = true;
            }
        }
    }

    public void SetRT(List<camscript> C, RenderTexture _RT)
    {
        for (int i=0;i<C.Count;i++)
        {
            C[i].cam.targetTexture = _RT;
        }
    }

    /// <summary>
    /// Changes only the clones. The next Upd overwrites this with the source camera's field of view
    /// through CopyFrom.
    /// </summary>
    public void UpdFov(float _fov)
    {
        foreach (var i in cL)
        {
            i.cam.fieldOfView = _fov;
        }

        foreach (var i in cR)
        {
            i.cam.fieldOfView = _fov;
        }
    }

    /// <summary>
    /// Moves the clones without changing cIPD or camera settings, and zeroes local y and z. For
    /// example, 0.1 gives -0.05 and +0.05.
    /// </summary>
    public void UpdOnlyIPD(float _IPD)
    {
        for (int i = 0; i < cL.Count; i++)
        {
            cL[i].transform.localPosition = new Vector3(-_IPD * 0.5f, 0, 0);
        }

        for (int i = 0; i < cR.Count; i++)
        {
            cR[i].transform.localPosition = new Vector3(_IPD * 0.5f, 0, 0);
        }
    }

    /// <summary>
    /// Puts the clones back at the configured IPD after a temporary UpdOnlyIPD.
    /// </summary>
    public void ResetOnlyIPD()
    {
        UpdOnlyIPD(IPD);
    }

    /// <summary>
    /// On the first frame the canvas goes to world space, bound to UICamL, with the plane distance
    /// taken from worldUI. After one yielded frame it switches to ScreenSpaceCamera, takes
    /// worldUI's parent and pose, and uses the 3D tank-cap text size and shadow.
    /// </summary>
    IEnumerator CanvTo3D()
    {
        mainscript.M.menu.canv.renderMode = RenderMode.WorldSpace;
        mainscript.M.menu.canv.worldCamera = UICamL.cam;
        mainscript.M.menu.canv.planeDistance = worldUI.transform.localPosition.z;

        yield return null;

        mainscript.M.menu.canv.renderMode = RenderMode.ScreenSpaceCamera;
        mainscript.M.menu.canv.transform.parent = worldUI.transform.parent;
        mainscript.M.menu.canv.transform.position = worldUI.transform.position;
        mainscript.M.menu.canv.transform.rotation = worldUI.transform.rotation;

        mainscript.M.menu.TTankCap.fontSize = mainscript.M.menu.TankCapTextSize3D;
        mainscript.M.menu.TTankCapShadow.effectDistance = mainscript.M.menu.TankCapShadow3D;
    }

    /// <summary>
    /// Detaches the canvas, returns it to overlay mode and restores the default text size and
    /// shadow.
    /// </summary>
    public void CanvReset()
    {
        mainscript.M.menu.canv.transform.parent = null;
        mainscript.M.menu.canv.renderMode = RenderMode.ScreenSpaceOverlay;

        mainscript.M.menu.TTankCap.fontSize = mainscript.M.menu.defTankCapTextSize;
        mainscript.M.menu.TTankCapShadow.effectDistance = mainscript.M.menu.defTankCapShadow;
    }

    /// <summary>
    /// The canvas is always reset first. It moves into 3D placement only while the Menu object is
    /// inactive and the mode is side-by-side or depth. Anaglyph and disabled keep the overlay.
    /// </summary>
    public void UpdCanv(bool _openedMenu)
    {
        CanvReset();

        mainScript2.s.UpdVRCanv(_openedMenu);

        if (!mainscript.M.menu.Menu.activeSelf)
        {
            if (tip == m3DType.sbsLR || tip == m3DType.sbsRL || tip == m3DType.depth)
            {
                StartCoroutine(CanvTo3D());
            }
        }
    }

    public enum m3DType { disabled, anaglyph, sbsLR, sbsRL, depth }
}
