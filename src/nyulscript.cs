using UnityEngine;

/// <summary>
/// A rabbit. Its size (random between minSize and maxSize unless set, e.g. by a load) scales the
/// body and its shot health. It counts itself in mainscript.nyulAll and, while alive, nyulAlive.
/// </summary>
public class nyulscript : MonoBehaviour
{
    public float size = 1f;
    public float minSize = 0.7f;
    public float maxSize = 1.3f;
    public float healthPerSize = 10f;
    public breakablescript breakable;
    public sensoryscript senses;
    public aiscript AI;
    public bool started;
    bool counted;
    bool countedAlive;

    void Start()
    {
        if (!started)
            SetBasedOnSize(Random.Range(minSize, maxSize));
        counted = countedAlive = true;
        mainscript.M.nyulAll++;
        mainscript.M.nyulAlive++;
    }

    void Update()
    {
        if (countedAlive && !senses.alive)
        {
            countedAlive = false;
            mainscript.M.nyulAlive--;
        }
    }

    void OnDestroy()
    {
        if (!counted || mainscript.M == null)
            return;
        mainscript.M.nyulAll--;
        if (countedAlive)
            mainscript.M.nyulAlive--;
    }

    public void SetBasedOnSize(float _size)
    {
        size = _size;
        transform.localScale = Vector3.one * _size;
        SetHealth(healthPerSize * _size);
        started = true;
    }

    public void SetHealth(float _hp)
    {
        breakable.shootHealth = _hp;
    }
}
