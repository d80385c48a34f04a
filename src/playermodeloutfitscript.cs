/*
 * Chooses one of several character models and recolors or hides its segments, then passes that
 * look to a linked copy and, in multiplayer, to others. SetRandom, CopyFrom and the refresh flag
 * all end in Refresh. Refresh swaps renderers and segment materials, sets the _Dist shader value,
 * then calls SendForMulti or ReSetDistance, and finally calls CopyFrom on copyTo. Refresh also
 * sets refreshed, which ends the CheckOutfit polling that Start begins for multiplayer instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class playermodeloutfitscript : MonoBehaviour
{

    public setsubshaderplayercamscript AddTo;

    public playermodeloutfitscript copyTo;

    public characterscript[] characters;

    public AudioSource hum;

    public int selectedCharacter;

    public Steamworks.CSteamID steamID;

    public bool isMultiplayer;

    public float distance;

    public bool refreshed;

    public Material defInvisible;

    public bool refresh;

    public Material[] materials;

    private void Start()
    {if(AddTo != null)
        {
            AddTo.AddStuff(this);
        }
        if (isMultiplayer)
        {
            StartCoroutine(CheckOutfit());
            // Multiplayer instances start with _Dist at 0 on every renderer material.
            ReSetDistance();
        }
    }

    private IEnumerator CheckOutfit()
    {
        // Calls sns.s.SAskPlayerLook once a second until Refresh sets refreshed. The first call
        // comes after a one-second wait.
        while (!refreshed)
        {
            yield return new WaitForSeconds(1f);
            sns.s.SAskPlayerLook();
        }
    }

    private void Update()
    {
        // Setting refresh from outside defers the rebuild to the next Update and treats it as a
        // local change, so Refresh(false) sends it in multiplayer.
        if (refresh)
        {
            refresh = false;
           Refresh(false);
        }
    }

    /// <summary>
    /// Copies the chosen character and each segment's enabled flag and RGB color from _outfit. Both
    /// must have the same segment count for that character, or the indexing fails. Alpha is always
    /// forced to 1.
    /// </summary>
    public void CopyFrom(playermodeloutfitscript _outfit)
    {
        selectedCharacter = _outfit.selectedCharacter;
        for (int i = 0; i < characters[selectedCharacter].ch.segments.Length; i++)
        {
            characters[selectedCharacter].ch.segments[i].BEnabled = _outfit.characters[selectedCharacter].ch.segments[i].BEnabled;
            Color color = new Color(1f, 0f, 1f, 1f);
            color.r = _outfit.characters[selectedCharacter].ch.segments[i].Ccolor.r;
            color.g = _outfit.characters[selectedCharacter].ch.segments[i].Ccolor.g;
            color.b = _outfit.characters[selectedCharacter].ch.segments[i].Ccolor.b;
            characters[selectedCharacter].ch.segments[i].Ccolor = color;
        }
        // Refresh(true) keeps the copy from being sent again by SendForMulti, but it still passes
        // the look on to its own copyTo.
        Refresh(true);
    }

    public void SetRandom(bool _FullRandom)
    {
        if (_FullRandom)
        {
            // Random.Range with ints excludes the upper bound, so only characters 0 and 1 are ever
            // picked.
            selectedCharacter = Random.Range(0, 2);
            for (int i = 0; i < characters[selectedCharacter].ch.segments.Length; i++)
            {
                // Each segment is shown with a 50% chance and gets a uniform random RGB.
                characters[selectedCharacter].ch.segments[i].BEnabled = Random.Range(0, 2) == 0;
                Color color = new Color(1f, 0f, 1f, 1f);
                color.r = Random.Range(0f, 1f);
                color.g = Random.Range(0f, 1f);
                color.b = Random.Range(0f, 1f);
                characters[selectedCharacter].ch.segments[i].Ccolor = color;
            }
        }
        else
        {
            selectedCharacter = Random.Range(0, 2);
            for (int j = 0; j < characters[selectedCharacter].ch.segments.Length; j++)
            {
                // Here each segment is shown with a 75% chance.
                characters[selectedCharacter].ch.segments[j].BEnabled = Random.Range(0f, 1f) < 0.75f;
                Color ccolor = new Color(1f, 0f, 1f, 1f);
                // Clamping falls back to the last palette entry when there are fewer entries than
                // characters. color[j] must exist for every segment j.
                int num = Mathf.Clamp(selectedCharacter, 0, mainscript.M.randomRagdolColors.Length - 1);
                // An empty gradient list falls back to a random RGB. Otherwise a random gradient
                // is sampled at a random point, and its alpha is kept.
                if (mainscript.M.randomRagdolColors[num].color[j].color.Length == 0)
                {
                    ccolor.r = Random.Range(0f, 1f);
                    ccolor.g = Random.Range(0f, 1f);
                    ccolor.b = Random.Range(0f, 1f);
                }
                else
                {
                    ccolor = mainscript.M.randomRagdolColors[num].color[j].color[Random.Range(0, mainscript.M.randomRagdolColors[num].color[j].color.Length)].Evaluate(Random.Range(0f, 1f));
                }
                characters[selectedCharacter].ch.segments[j].Ccolor = ccolor;
            }
        }
        // Refresh(true) does not call SendForMulti here. In multiplayer it resets _Dist to 0
        // instead.
        Refresh(true);
    }

    /// <summary>
    /// When fromMultiplayer is false, the change is local and is sent. When it is true, the data
    /// was applied from elsewhere and is not sent back.
    /// </summary>
    public void Refresh(bool fromMultiplayer)
    {
        refreshed = true;
        // An out-of-range or null selection skips the model update but still runs the distance,
        // multiplayer and copy steps below.
        if (selectedCharacter >= 0 && selectedCharacter < characters.Length && characters[selectedCharacter] != null)
        {
            // Every character's renderers are hidden first, so only the selected one stays
            // visible.
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i] != null)
                {
                    for (int j = 0; j < characters[i].ch.renderers.Length; j++)
                    {
                            characters[i].ch.renderers[j].enabled = false;
                    }
                }
            }
            for (int k = 0; k < characters[selectedCharacter].ch.renderers.Length; k++)
            {
                characters[selectedCharacter].ch.renderers[k].enabled = true;
            }
            for (int l = 0; l < characters[selectedCharacter].ch.segments.Length; l++)
            {
                if (!characters[selectedCharacter].ch.segments[l].disableAble || characters[selectedCharacter].ch.segments[l].BEnabled)
                {
                    for (int m = 0; m < characters[selectedCharacter].ch.segments[l].Renderer.Length; m++)
                    {
                        // The material is made once per segment from defMat, so changing its color
                        // leaves defMat and other segments alone.
                        if (characters[selectedCharacter].ch.segments[l].currentMat == null)
                        {
                            characters[selectedCharacter].ch.segments[l].currentMat = new Material(characters[selectedCharacter].ch.segments[l].defMat);
                        }
                        // sharedMaterials hands back an array that must be assigned back for the
                        // slot change to apply. materialSlotNums[m] is the slot on Renderer[m].
                        materials = characters[selectedCharacter].ch.segments[l].Renderer[m].sharedMaterials;
                        materials[characters[selectedCharacter].ch.segments[l].materialSlotNums[m]] = characters[selectedCharacter].ch.segments[l].currentMat;
                        characters[selectedCharacter].ch.segments[l].Renderer[m].sharedMaterials = materials;
                       
                    }
                    characters[selectedCharacter].ch.segments[l].currentMat.color = characters[selectedCharacter].ch.segments[l].Ccolor;
                }
                else
                {
                    // Hidden segments get defInvisible in the same slots instead of being
                    // disabled, so the renderer itself stays on.
                    for (int n = 0; n < characters[selectedCharacter].ch.segments[l].Renderer.Length; n++)
                    {
                        materials = characters[selectedCharacter].ch.segments[l].Renderer[n].sharedMaterials;
                        materials[characters[selectedCharacter].ch.segments[l].materialSlotNums[n]] = defInvisible;
                        characters[selectedCharacter].ch.segments[l].Renderer[n].sharedMaterials = materials;
                    }
                }
            }
        }
        // When the refresh came from multiplayer, ReSetDistance below overwrites this with 0.
        SetDistance();

        if(mainscript.M != null && mainscript.M.multi)
        {
            if (!fromMultiplayer)
            {
                SendForMulti();
            }
            else
            {
                ReSetDistance();
            }
        }
        if(copyTo != null)
        {
            copyTo.CopyFrom(this);
        }
    }

    public void SendForMulti()
    {
        if (mainscript.M != null && mainscript.M.multi)
        {
            sns.s.SPlayerLookUpd(this);
        }
    }

    /// <summary>
    /// Destroys the per-renderer material instances of every segment renderer that still exists.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i] != null)
            {
                for (int j = 0; j < characters[i].ch.segments.Length; j++)
                {
                    for (int k = 0; k < characters[i].ch.segments[j].Renderer.Length; k++)
                    {
                        if (characters[i].ch.segments[j].Renderer[k] != null)
                        {
                            Material[] materials = characters[i].ch.segments[j].Renderer[k].materials;
                            for (int m = 0; m < materials.Length; m++)
                            {
                                Object.Destroy(materials[m]);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes distance into _Dist on every material of every character's renderers, hidden ones
    /// included. Reading materials gives per-renderer instances.
    /// </summary>
    public void SetDistance()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i] != null)
            {
                for (int j = 0; j < characters[i].ch.renderers.Length; j++)
                {
                    Material[] materials = characters[i].ch.renderers[j].materials;
                    for (int k = 0; k < materials.Length; k++)
                    {
                        materials[k].SetFloat("_Dist", distance);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same walk as SetDistance, but writes 0.
    /// </summary>
    public void ReSetDistance()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i] != null)
            {
                for (int j = 0; j < characters[i].ch.renderers.Length; j++)
                {
                    Material[] materials = characters[i].ch.renderers[j].materials;
                    for (int k = 0; k < materials.Length; k++)
                    {
                        materials[k].SetFloat("_Dist", 0f);
                    }
                }
            }
        }
    }
}
