/*
 * Drives one wheel's ground effects each physics step: a short downward raycast decides whether
 * the wheel touches sand, another surface or nothing. The result sets the dust emission, the grass
 * particle systems and three looping sounds for rolling, suspension and skidding. The raycast hit
 * is kept in a field so the spring and skid code later in the same step can read its distance and
 * point. Where a `carscript` is attached, its multipliers and slide settings are used in place of
 * the local ones.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The `v` field is a grace counter: each ray hit sets it to 5, so `ground` stays true for five
/// fixed steps after the last hit before it falls back to the wheel collider's own grounded state.
/// </summary>
public class talajnezo : MonoBehaviour {
	public float springSoundM;
	public float springPitchM;
	public float groundSoundM;
	public WheelCollider W;
	private int wrpmSmooth;
	public float wrpm;
	/// <summary>
	/// Ring of the last five wheel rpm samples, averaged to smooth `wrpm`; it starts all zeros, so
	/// the first few averages read low.
	/// </summary>
	private float[] wrpmarray;
	public List<ParticleSystem> grasss;
	private ParticleSystem.EmissionModule[] grasssem;

	public Rigidbody RB;
	public LayerMask LM;
	public float rayDist;
	public ParticleSystem ps;
	public ParticleSystem.EmissionModule em;
	public ParticleSystem.ShapeModule shape;
	public ParticleSystem.MainModule psM;
	public float rateM;

	public ParticleSystem grasstrail;
	public ParticleSystem.EmissionModule gem;
	public ParticleSystem.MainModule gM;

	public bool ground;
	public AudioSource GroundSource;
	public AudioSource SpringSource;
	public AudioSource SlideSource;

	public int v;
	public bool road;

	public carscript Car;

	public float lastDist;
	public float springv;
	public float angle;
	private bool hasCustom;
	private RaycastHit hit;

	void Start(){
		if (ps!=null){
			em=ps.emission;
			shape=ps.shape;
			psM=ps.main;
		}
		if (grasstrail!=null){
			gem=grasstrail.emission;
			gM=grasstrail.main;
		}
		if (RB==null && transform.root.GetComponent<Rigidbody>()!=null){RB=transform.root.GetComponent<Rigidbody>();}
		if (W!=null){
			wrpmSmooth=5;
			wrpmarray=new float[wrpmSmooth];
		}

		// Emission modules are cached in the same order as `grasss`, so index i in both refers to
		// the same system.
		grasssem=new ParticleSystem.EmissionModule[grasss.Count];
		for (int i = 0; i < grasss.Count; i++){
			grasssem[i]=grasss[i].emission;
		}
	}
	void FixedUpdate(){
		// The ray reaches 5 cm past the wheel radius, so a wheel of radius 0.35 casts 0.40 units.
		if (W!=null){rayDist=W.radius+.05f;}
		if (RB==null){RB=transform.root.GetComponent<Rigidbody>();}
		// The particle simulation space is assigned once: the car's space if there is a car,
		// otherwise a scene object named "CustomSpace", which must exist in that case.
		if (!hasCustom){
			if (Car!=null){
				if (ps!=null){psM.customSimulationSpace=Car.CustomSpace;}
				if (grasstrail!=null){gM.customSimulationSpace=Car.CustomSpace;}
				hasCustom=true;
			}else{
				if (ps!=null){psM.customSimulationSpace=GameObject.Find("CustomSpace").transform;}
				if (grasstrail!=null){gM.customSimulationSpace=GameObject.Find("CustomSpace").transform;}
				hasCustom=true;
			}
		}
		if (v>0){
			ground=true;
			v-=1;
		}else{
			ground=false;
			road=false;
			if (W!=null){
				ground=W.isGrounded;
			}
		}
		if (ps!=null){
			if (settingsscript.s.S.BSmoke){
				if (!ps.IsAlive() || ps.isStopped){ps.Play();}
			}else{
				if (!ps.isStopped){
					ps.Clear();
					ps.Stop();
				}
			}
		}


		if (Physics.Raycast(transform.position,-transform.up,out hit,rayDist,LM)){
			// Either sand layer counts as loose ground; any other hit layer is treated as road.
			if (hit.collider.gameObject.layer==mainscript.sandLayer || hit.collider.gameObject.layer==mainscript.sandLayer2){
				road=false;
				if (ps!=null && settingsscript.s.S.BSmoke){
					em.enabled=true;
					if (RB!=null){
						// Dust rate scales with body speed, and the emitter shape is turned
						// against the velocity so dust trails behind.
						em.rateOverTime=RB.velocity.magnitude*rateM;
						shape.rotation=-RB.velocity;
					}
				}
			}else{
				road=true;
				if (ps!=null && settingsscript.s.S.BSmoke){
					em.enabled=false;
				}
			}
			v=5;
		}else{
			if (ps!=null && settingsscript.s.S.BSmoke){
				em.enabled=false;
			}
		}

		if (grasstrail!=null){
			gem.enabled=ground && settingsscript.s.S.BGrass;
			if (settingsscript.s.S.BGrass){
				if (!grasstrail.IsAlive()){grasstrail.Play();}
			}else{
				grasstrail.Clear();
				grasstrail.Stop();
			}
		}
		for (int i = 0; i < grasssem.Length; i++){
			grasssem[i].enabled=ground && settingsscript.s.S.BGrass;
			if (settingsscript.s.S.BGrass){
				if (!grasss[i].IsAlive()){grasss[i].Play();}
			}else{
				grasss[i].Clear();
				grasss[i].Stop();
			}
		}

		if (GroundSource!=null){
			if (ground && RB!=null){
				if (RB.velocity.magnitude>1f){
					if (!GroundSource.isPlaying){
						GroundSource.Play();
						GroundSource.timeSamples=Random.Range(0,GroundSource.clip.samples);
					}
					// Volume ramps from 0 at rest to full at 5 units/s and is halved on road; at
					// 2.5 units/s on road it is 0.5 × 0.5 = 0.25 before the multiplier.
					GroundSource.volume=Mathf.InverseLerp(0f,5f,RB.velocity.magnitude)*(road ? .5f : 1f);
					if (Car!=null){
						GroundSource.volume*=Car.groundSoundM;
					}else{
						GroundSource.volume*=groundSoundM;
					}
				}else{
					GroundSource.Stop();
				}
			}else{
				GroundSource.Stop();
			}
		}
		if (SpringSource!=null){
			if (ground){
				if (hit.transform==null){
					SpringSource.Stop();
				}else{
					float d=hit.distance;
					float dv=d-lastDist;
					if (Car==null){
						// Pitch eases toward 1 + dv·multiplier, clamped to 0.95–1.05, so even a
						// hard bump shifts it by at most 5%.
						SpringSource.pitch=Mathf.Lerp(SpringSource.pitch,Mathf.Clamp(1f+dv*springPitchM,.95f,1.05f),Time.fixedDeltaTime*5f);
						springv=Mathf.Abs(dv)*springSoundM*Time.fixedDeltaTime;
					}else{
						SpringSource.pitch=Mathf.Lerp(SpringSource.pitch,Mathf.Clamp(1f+dv*Car.springPitchM,.95f,1.05f),Time.fixedDeltaTime*5f);
						springv=Mathf.Abs(dv)*Car.springSoundM*Time.fixedDeltaTime;
					}
					SpringSource.volume=Mathf.Lerp(SpringSource.volume,springv,Time.fixedDeltaTime*3f);
					if (!SpringSource.isPlaying && GroundSource!=null){GroundSource.timeSamples=Random.Range(0,SpringSource.clip.samples);SpringSource.Play();}
					lastDist=d;
				}
			}else{
				SpringSource.Stop();
			}
		}
		if (SlideSource!=null){
			if (ground){
				if (RB!=null && W!=null && W.gameObject.activeSelf && W.isGrounded){
					float AngleLerp=0f;
					float VelLerp=0f;
					// Taking the smaller angle to forward or backward folds reversing onto
					// forward, giving 0–90 degrees of sideways slip.
					angle=Mathf.Min(Vector3.Angle(RB.velocity,transform.forward),Vector3.Angle(RB.velocity,-transform.forward));
					if (Car!=null){
						if (angle>Car.slideAngle){
							if (!SlideSource.isPlaying){
								SlideSource.Play();
							}
							// With `slideAngle` 20 and a slip angle of 55, the angle factor is
							// (55−20)/(90−20) = 0.5, then scaled by speed up to
							// `maxSlideVolumeSpeed`.
							AngleLerp=Mathf.InverseLerp(Car.slideAngle,90f,angle)*Mathf.InverseLerp(0f,Car.maxSlideVolumeSpeed,RB.velocity.magnitude);
						}
					}

					if (Car!=null){
						for (int i = wrpmSmooth-1; i > 0; i--){
							wrpmarray[i]=wrpmarray[i-1];
						}
						wrpmarray[0]=W.rpm;
						wrpm=0f;
						for (int i = 0; i < wrpmSmooth; i++){
							wrpm+=wrpmarray[i];
						}
						wrpm/=wrpmSmooth;
						// Converts the averaged rpm to a rim speed (rpm × circumference / 60 ×
						// 3.6) and compares it with the car speed; radius 0.3 at 600 rpm gives
						// about 67.9. This local `v` shadows the grace-counter field.
						float v=Mathf.Abs(Car.speed-(Mathf.Abs(wrpm)*((W.radius*2f)*Mathf.PI))/60f*3.6f);
						if (v>mainscript.M.CarMinSpeedDif){
							v=Mathf.InverseLerp(mainscript.M.CarMinSpeedDif,mainscript.M.CarMaxSpeedDif,v);
							if (!SlideSource.isPlaying){
								SlideSource.Play();
							}
							VelLerp=v;
						}
					}

					// Angle slip and wheelspin add together; if both are zero the skid sound stops
					// and the step ends here.
					float SkidV=AngleLerp+VelLerp;
					if (SkidV==0f){SlideSource.Stop();return;}
					if (road){
						SlideSource.clip=mainscript.M.SSkidRoad;
						SlideSource.volume=SkidV*mainscript.M.SkidRoadVolume;
						SlideSource.pitch=Mathf.Lerp(mainscript.M.SkidRoadPitchMin,mainscript.M.SkidRoadPitchMax,SkidV);
						if (settingsscript.s.S.BSmoke && hit.transform!=null){
							// Smoke is sprayed along the wheel's forward axis, flipped by the sign
							// of the wheel spin, with a count proportional to `SkidV`.
							mainscript.M.Particle(mainscript.particle.tiresmoke,hit.point,W.transform.forward*Mathf.Sign(-wrpm),(int)(mainscript.M.tireSmokeRate*SkidV));
						}
					}else{
						SlideSource.clip=mainscript.M.SSkidDirt;
						SlideSource.volume=SkidV*mainscript.M.SkidDirtVolume;
						SlideSource.pitch=Mathf.Lerp(mainscript.M.SkidDirtPitchMin,mainscript.M.SkidDirtPitchMax,SkidV);
						if (settingsscript.s.S.BSmoke && hit.transform!=null){
							mainscript.M.Particle(mainscript.particle.tiresand,hit.point,W.transform.forward*Mathf.Sign(-wrpm),(int)(mainscript.M.tireSmokeRate*SkidV));
						}
					}
				}else{
					SlideSource.volume=0;
					SlideSource.Stop();
				}
			}else{
				SlideSource.volume=0;
				SlideSource.Stop();
			}
		}
	}
}
