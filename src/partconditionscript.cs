using UnityEngine;

/// <summary>
/// Wear of a part: state (0 new .. 4 rusty; a brush at 5 is worn out), state2 and state3, and its
/// paint colour. The look comes from mainscript.conditionmaterials: the entry named by
/// tipus[slectedRandomTipus] gives the material of each state and the paint palette.
/// </summary>
public class partconditionscript : MonoBehaviour
{
    public int state;
    public int state2;
    public int state3;
    public Color color = Color.white;
    public int slectedRandomTipus;
    public string[] tipus = new string[0];
    public Renderer[] R = new Renderer[0];
    public int randomMin;
    public int randomMax;
    public int overRideMin;
    public int overRideMax;
    public bool enableOverrideMin;
    public bool enableOverrideMax;
    public bool randomStart;
    // When false, the next Refresh rolls the material type and a colour from its palette.
    public bool setRandom;
    public bool isChildnewColor;
    public bool loaded;
    public float chanceToRandom;
    float[] repairProgress = new float[3];
    bool started;

    void Start()
    {
        if (started)
            return;
        started = true;
        if (!loaded && mainscript.M.isServerOrNoMulti())
        {
            if (isChildnewColor)
                setRandom = false;
            if (randomStart || Random.Range(0f, 1f) < chanceToRandom)
            {
                StartFullRandom(randomMin, randomMax);
                return;
            }
        }
        else
        {
            // Saved or received values are kept.
            setRandom = true;
        }
        Refresh(false);
    }

    public void StartFullRandom(int _min, int _max)
    {
        started = true;
        state = Random.Range(_min, _max + 1);
        state2 = Random.Range(_min, _max + 1);
        state3 = Random.Range(_min, _max + 1);
        setRandom = false;
        Refresh(true);
    }
    /// <summary>
    /// state is _condition; state2 and state3 are rolled in randomMin..randomMax, or in the
    /// enabled overrides.
    /// </summary>
    public void StartRandom3(int _condition)
    {
        started = true;
        int min = enableOverrideMin ? overRideMin : randomMin;
        int max = enableOverrideMax ? overRideMax : randomMax;
        state = _condition;
        state2 = Random.Range(min, max + 1);
        state3 = Random.Range(min, max + 1);
        setRandom = false;
        Refresh(true);
    }
    public void StartPaint(int _state, Color _color)
    {
        started = true;
        state = _state;
        state2 = _state;
        state3 = _state;
        color = _color;
        setRandom = true;
        Refresh(true);
    }

    mainscript.conditionmaterial Cm()
    {
        if (tipus == null || tipus.Length == 0)
            return null;
        string t = tipus[Mathf.Clamp(slectedRandomTipus, 0, tipus.Length - 1)];
        foreach (mainscript.conditionmaterial m in mainscript.M.conditionmaterials)
        {
            if (m.tipus == t)
                return m;
        }
        return null;
    }

    public bool CanPaint()
    {
        mainscript.conditionmaterial m = Cm();
        return m != null && m.colors.Count > 0;
    }
    public void Paint(Color _color)
    {
        color = _color;
        setRandom = true;
        Refresh(true);
    }

    int GetState(int _type)
    {
        return _type == 0 ? state : (_type == 1 ? state2 : state3);
    }
    /// <summary>
    /// Cleaning type 0 works on state, 1 on state2, 2 on state3.
    /// </summary>
    public bool CanRepair(int _type)
    {
        return GetState(_type) > 0;
    }
    /// <summary>
    /// Gathers work; each full unit of it is one step and lowers that state by one if it can.
    /// Returns true on a step, which is what wears the tool.
    /// </summary>
    public bool Repair(int _type, float _value)
    {
        repairProgress[_type] += _value;
        if (repairProgress[_type] < 1f)
            return false;
        repairProgress[_type] = 0f;
        if (CanRepair(_type))
        {
            if (_type == 0)
                state--;
            else if (_type == 1)
                state2--;
            else
                state3--;
            Refresh(true);
        }
        return true;
    }

    /// <summary>
    /// Shows the state and colour; _sync sends them to the other players.
    /// </summary>
    public void Refresh(bool _sync)
    {
        mainscript.conditionmaterial m;
        if (!setRandom)
        {
            setRandom = true;
            if (tipus != null && tipus.Length > 0)
            {
                slectedRandomTipus = Random.Range(0, tipus.Length);
                m = Cm();
                if (m != null && m.colors.Count > 0)
                    color = m.colors[Random.Range(0, m.colors.Count)];
            }
        }
        m = Cm();
        foreach (Renderer r in R)
        {
            if (m != null && !m.colorOnly)
            {
                Material[] mats = { m.New, m.Used, m.Middle, m.Old, m.Rusty };
                r.sharedMaterial = mats[Mathf.Clamp(state, 0, 4)];
            }
            if (r.material != null)
                r.material.color = color;
        }
        if (_sync && mainscript.M.multi)
        {
            tosaveitemscript t = GetComponentInParent<tosaveitemscript>();
            int i = t == null ? -1 : System.Array.IndexOf(t.partconditions, this);
            if (i >= 0)
                sns.s.SPartConditionUpd(t.idInSave, i, state, state2, state3, slectedRandomTipus, color.r, color.g, color.b);
        }
    }
}
