using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A car's gauges: each needle (mutato) and counter (szamlap) shows the car value its tipus names:
/// "kmh", "rpm", "fuel" (share of the tank), "temp", "gear" or "distance" (km; a counter adds up
/// what was driven while it was fitted).
/// </summary>
public class meterscript : MonoBehaviour
{
    [Serializable]
    public class mutato
    {
        public string tipus;
        public float value;
        public Transform T;
        public Vector3 axis = Vector3.forward;
        public float minAngle, maxAngle, maxValue = 1f;
    }
    [Serializable]
    public class szamlap
    {
        public string tipus;
        public float value;
        public TMPro.TextMeshPro text;
        public string format = "{0:0}";
    }

    public List<mutato> mutatok = new List<mutato>();
    public List<szamlap> szamlapok = new List<szamlap>();
    carscript car;
    float lastDistance;

    void Update()
    {
        carscript c = GetComponentInParent<carscript>();
        if (c != car)
        {
            car = c;
            if (car != null)
                lastDistance = car.distance;
        }
        if (car == null)
            return;
        foreach (mutato m in mutatok)
        {
            m.value = Read(m.tipus);
            Set(m);
        }
        float driven = car.distance - lastDistance;
        lastDistance = car.distance;
        foreach (szamlap s in szamlapok)
        {
            if (s.tipus == "distance")
                s.value += driven;
            else
                s.value = Read(s.tipus);
            if (s.text != null)
                s.text.text = string.Format(s.format, s.value);
        }
    }

    float Read(string tipus)
    {
        switch (tipus)
        {
            case "kmh": return car.speed;
            case "rpm": return car.Engine != null ? car.Engine.rpm : 0f;
            case "temp": return car.Engine != null ? car.Engine.temp : 0f;
            case "fuel": return car.Tank != null ? car.Tank.F.GetAmount() / car.Tank.F.maxC : 0f;
            case "gear": return car.gear;
            case "distance": return car.distance;
        }
        return 0f;
    }

    void Set(mutato m)
    {
        if (m.T != null)
            m.T.localEulerAngles = m.axis * Mathf.Lerp(m.minAngle, m.maxAngle, Mathf.InverseLerp(0f, m.maxValue, m.value));
    }

    /// <summary>
    /// Drops the needles to zero, as a gauge that is taken out.
    /// </summary>
    public void nullaz()
    {
        foreach (mutato m in mutatok)
        {
            m.value = 0f;
            Set(m);
        }
    }
}
