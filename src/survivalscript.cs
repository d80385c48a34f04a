using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// The player's needs. Eaten, drunk, healed and hurt amounts wait in the to* fields and are
/// applied at digestSpeed per second; with the game mode's survival on (2), food and water run
/// down and an empty one costs hp. hp at 0 kills the player through fpscontroller.Death.
/// A true _always flag applies a heal or damage even with survival off.
/// </summary>
public class survivalscript : MonoBehaviour
{
    public fpscontroller player;
    public float hp = 100f;
    public float maxHp = 100f;
    public float food = 100f;
    public float maxFood = 100f;
    public float water = 100f;
    public float maxWater = 100f;
    public float shit;
    public float maxShit = 100f;
    public float toShit;
    public float toDrink;
    public float toEat;
    public float toHp;
    public float foodLoss = 0.05f;
    public float waterLoss = 0.1f;
    public float starveDamage = 0.5f;
    public float digestSpeed = 5f;
    public float waterToPiss = 0.5f;
    public float bloodToHpRatio = 1f;
    public float alcoholHeal = 0.5f;
    public float alcoholConvertToPiss = 1f;
    public float carFluidsDamage = 10f;
    public PostProcessVolume BloodV;

    void Awake()
    {
        if (player == null)
            player = GetComponentInParent<fpscontroller>();
    }

    bool On(bool _always)
    {
        return _always || mainscript.M.GSettings.survival == 2;
    }

    void Update()
    {
        if (player.died)
            return;
        // Game time: sleeping speeds the needs up like everything else.
        float dt = Time.deltaTime * mainscript.M.sleepModifier;
        if (On(false))
        {
            food = Mathf.Max(0f, food - foodLoss * dt);
            water = Mathf.Max(0f, water - waterLoss * dt);
            if (food <= 0f || water <= 0f)
                hp -= starveDamage * dt;
        }
        food = Mathf.Min(food + Pending(ref toEat, dt), maxFood);
        float drunk = Mathf.Min(Pending(ref toDrink, dt), maxWater - water);
        water += drunk;
        if (drunk > 0f)
            ConvWaterToPiss(drunk * waterToPiss);
        shit += Pending(ref toShit, dt);
        hp = Mathf.Min(hp + Pending(ref toHp, dt), maxHp);
        UpdBlood();
        CheckDeath();
    }

    float Pending(ref float _pending, float _dt)
    {
        float a = Mathf.Clamp(_pending, -digestSpeed * _dt, digestSpeed * _dt);
        _pending -= a;
        return a;
    }

    void CheckDeath()
    {
        if (hp > 0f)
            return;
        hp = 0f;
        if (!player.died)
            player.Death();
    }

    public void Eat(float _food, float _shit, float _hp, float _water)
    {
        toEat += _food;
        toShit += _shit;
        toHp += _hp;
        toDrink += _water;
    }

    public void Drink(float _water)
    {
        toDrink += _water;
    }

    public void Heal(float _hp, bool _always)
    {
        if (On(_always))
            toHp += _hp;
    }

    public void HealInstant(float _hp, bool _always)
    {
        if (On(_always))
            hp = Mathf.Min(hp + _hp, maxHp);
        UpdBlood();
    }

    public void Damage(float _dmg, bool _always)
    {
        if (On(_always))
            toHp -= _dmg;
    }

    public void DamageInstant(float _dmg, bool _always)
    {
        if (!On(_always))
            return;
        hp -= _dmg;
        UpdBlood();
        CheckDeath();
    }

    public void ConvWaterToPiss(float _amount)
    {
        player.bladder.F.ChangeOne(_amount, mainscript.fluidenum.water);
    }

    /// <summary>
    /// The blood overlay follows the missing hp.
    /// </summary>
    public void UpdBlood()
    {
        if (BloodV != null)
            BloodV.weight = 1f - Mathf.Clamp01(hp / maxHp);
    }

    public void Restart()
    {
        hp = maxHp;
        food = maxFood;
        water = maxWater;
        shit = 0f;
        toShit = toDrink = toEat = toHp = 0f;
        UpdBlood();
    }
}
