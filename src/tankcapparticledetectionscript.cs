using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detects when pour particles from cap `T` land on another tank's cap and transfers the poured
/// fluid there. For each tank under the hit object's root, it reads the particle collision events
/// of `T`'s system. The first intersection within a tenth of a cap's radius triggers `Tankolas`,
/// which moves `T.poured` litres from `T`'s tank into the receiving tank. If the receiving cap is a
/// drink cap on another tank, it also applies that fluid mix's effects to the player first.
/// </summary>
public class tankcapparticledetectionscript : MonoBehaviour {
	public tankcapscript T;
	private tankscript[] Stanks;
	public List <ParticleCollisionEvent> pc = new List <ParticleCollisionEvent>();
	void OnParticleCollision(GameObject other){
		Stanks = other.transform.root.GetComponentsInChildren<tankscript>();
		foreach (tankscript Stank in Stanks){
			ParticlePhysicsExtensions.GetCollisionEvents(T.ps,other,pc);
			foreach (ParticleCollisionEvent particle in pc){
				foreach (tankcapscript TC in Stank.TC){
					// Reaching the pouring cap's own entry stops the search, so a tank never
					// catches its own stream.
					if (TC==T){return;}
					if((particle.intersection-TC.transform.position).magnitude<TC.radius*.1f){
						Tankolas(TC,pc.Count);
						return;
					}
				}
			}
		}
	}
	public void Tankolas(tankcapscript t, int _pcCount){
		tankscript Tank=t.Tank;

		// Transfer happens only while the receiver is below capacity and its valve is open;
		// otherwise the stream's collision returns to `T`'s own bounce and dampen.
		if (Tank.F.GetAmount()<Tank.F.maxC && t.valve>0f){
			// A fully open receiving valve drives bounce and dampen to zero, so particles stop on
			// the opening instead of splashing off.
			T.psc.bounce=Mathf.Lerp(t.bounce,0f,t.valve);
			T.psc.dampen=Mathf.Lerp(t.dampen,0f,t.valve);
			if (t.isDrinkCap && t.Tank!=T.Tank){
				t.player.drinkFilter.Clear();
				// The filter lets only fluids the player still needs pass through: water while
				// thirsty, blood while hurt.
				if (t.player.survival.water<t.player.survival.maxWater){t.player.drinkFilter.Add(mainscript.fluidenum.water);}
				if (t.player.survival.hp<t.player.survival.maxHp){t.player.drinkFilter.Add(mainscript.fluidenum.blood);}

				// Each effect scales with the poured amount times that fluid's share of the source
				// mix; 0.2 litres of half water gives 0.1 to `Drink`.
				t.player.survival.Drink(T.poured*T.Tank.F.GetPercent(mainscript.fluidenum.water));
				t.player.survival.Heal(T.poured*T.Tank.F.GetPercent(mainscript.fluidenum.blood)*t.player.survival.bloodToHpRatio,false);
				t.player.survival.Heal(T.poured*T.Tank.F.GetPercent(mainscript.fluidenum.alcohol)*t.player.survival.alcoholHeal,false);
				t.player.survival.ConvWaterToPiss(T.poured*T.Tank.F.GetPercent(mainscript.fluidenum.alcohol)*t.player.survival.alcoholConvertToPiss);
				t.player.survival.Damage(T.poured*T.Tank.F.GetPercent(mainscript.fluidenum.oil)*t.player.survival.carFluidsDamage,false);
				t.player.survival.Damage(T.poured*T.Tank.F.GetPercent(mainscript.fluidenum.gas)*t.player.survival.carFluidsDamage,false);
				t.player.survival.Damage(T.poured*T.Tank.F.GetPercent(mainscript.fluidenum.diesel)*t.player.survival.carFluidsDamage,false);

				Tank.F.pour(T.Tank.F,T.poured,false,t.player.survival.water<t.player.survival.maxWater || t.player.survival.hp<t.player.survival.maxHp,t.player.drinkFilter);
			}else{
				Tank.F.pour(T.Tank.F,T.poured,false);
			}
			// Keeps the altered collision settings for five of `T`'s `Update` frames before they
			// reset.
			T.V=5;
			Tank.Upd(false);
			if (!t.isDrinkCap || t.Tank!=T.Tank){t.Filling();}
		}else{
			T.psc.bounce=T.bounce;
			T.psc.dampen=T.dampen;
		}
	}
}
