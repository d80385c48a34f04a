using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


/// <summary>
/// Controls one valve on a tank: opening, closing and fine tuning it, animating the cap, and
/// pouring fluid when the container is tipped. Each frame, `Update` derives a flow rate from tilt,
/// fill level and valve opening. It then removes that amount from the tank and stores it in
/// `poured`. A particle detection script on the stream reads `poured` and adds it to whichever cap
/// the stream hits. `Start` registers the cap in its tank's cap list, and that list is what the
/// detection script searches. Valve changes made by the player are also sent to other players in
/// multiplayer.
/// </summary>
public class tankcapscript : MonoBehaviour {
	public bool disableCollider;
	public Collider col;
	public bool isDrinkCap;
	public fpscontroller player;

	public int tosaveid;
	public int capid;
	public bool setid;

	public bool building;
	public buildingscript buildingid;

	public Sprite img;

	public bool canttube;
	public bool tube;

	public string nameString;
	public bool hasName;
	public ls.w nameText;

	public bool filling;
	public int fillingV;
	public bool BforceColor;
	public Color forceColor;
	public float forceColorM;

	public bool canToggle;
	public bool canTune;

	public void SetTankCapId(int _tosaveid,int _capid){
		tosaveid=_tosaveid;
		capid=_capid;
		setid=true;
	}
	public void SetTankCapId(buildingscript _buildingid,int _capid){
		buildingid=_buildingid;
		capid=_capid;
		building=true;
	}
	public int V;
	public void USE(){
		if (valve>0f){
			valve=0f;
			mainscript.PlayClipAtPoint(closeSound,transform.position,closeVolume,mainscript.AudioPriorities[4]);
		}else{
			valve=1f;
			mainscript.PlayClipAtPoint(openSound,transform.position,openVolume,mainscript.AudioPriorities[4]);
		}
		UpdCap(true);
	}
	public void USE(bool pB){
		// `pB` is the wanted state: true opens a cap that isn't fully open by zeroing the valve so
		// `USE` toggles it to 1, and false closes an open cap; otherwise nothing changes.
		if ((valve>0f && !pB) || (valve<1f && pB)){
			if (pB){valve=0f;}
	    	USE();
	    }
	}
	public void TUNE(float z){
		// The tick sound plays only while the valve is partly open, at a volume equal to the size
		// of the step; the valve is then clamped to 0–1.
		float tz=z*mainscript.M.fluidTuneSpeed*tuneSpeed;
		if (valve<1f && valve>0f){
			mainscript.PlayClipAtPoint(tekerSound,transform.position,Mathf.Abs(tz),mainscript.AudioPriorities[4]);
		}
		valve=Mathf.Clamp(valve+tz,0f,1f);
		UpdCap(true);
	}
	public AudioClip openSound;
	public AudioClip closeSound;
	public AudioClip tekerSound;
	public float openVolume;
	public float closeVolume;
	public float tekerVolume;
	//ROTATE
	public bool frot;
	public Vector3 closedRot;
	public Vector3 openRot;
	public float tuneSpeed;


	public float minRate;
	public float maxRate;
	public float maxSpeed;
	public float radius;
	public float valve;
	public float maxVolume;

	public float bounce;
	public float dampen;

	public GameObject gtext;
	public string capString;


	public tankscript Tank;
	public ParticleSystem ps;
	public ParticleSystem sps;
	public ParticleSystem.MainModule psmain;
	public ParticleSystem.MainModule spsmain;
	public ParticleSystem.EmissionModule em;
	public ParticleSystem.CollisionModule psc;

	public float defPourAngle;
	public float pourAngle;
	public float rate;
	public float angle;
	public float angLerp;
	public float cLerp;
	public float flowA;
	public float speed;
	public float poured;

	public AudioSource SSource;

	void Start(){
		if (Tank!=null){Tank.TC.Add(this);}
		// Flow scale is the opening area times 0.025; a radius of 2 gives about 0.314.
		flowA=radius*radius*Mathf.PI*0.025f;
		em=ps.emission;
		psmain=ps.main;
		spsmain=sps.main;
		psmain.customSimulationSpace=GameObject.Find("CustomSpace").transform;
		spsmain.customSimulationSpace=psmain.customSimulationSpace;
		psc=ps.collision;
		if (disableCollider){col.enabled=false;}
		UpdCap(false);
	}
	public List <GameObject> GOpen;
	public List <GameObject> GClosed;
	public Transform TCap;
	public Transform TOpen;
	public Transform TClosed;
	public float playerAngle;
	public void UpdCap(bool multisync=false){
		foreach (GameObject G in GOpen){
			G.SetActive(valve>0f);
		}
		foreach (GameObject G in GClosed){
			G.SetActive(valve<=0f);
		}
		if (TCap!=null){
			if (TClosed!=null){
				capTargetPos=Vector3.Lerp(TClosed.localPosition,TOpen.localPosition,valve);
				// `capLerp` is zero only when no move is running, because `DoMove` resets it on
				// finishing, so at most one move coroutine runs at a time.
				if (capLerp==0f){StartCoroutine(DoMove());}
			}
			if (frot){
				TCap.localEulerAngles=Vector3.Lerp(closedRot,openRot,valve);
			}else{
				capTargetRot=Quaternion.Lerp(TClosed.localRotation,TOpen.localRotation,valve);
			}
		}

		// Only changes marked `multisync` are sent, keyed either by save id and cap id or by
		// building position and cap id.
		if (mainscript.M.multi && multisync){
			if (setid){
				sns.s.STankCap(tosaveid,capid,valve);
			}else if (building){
				sns.s.STankCap(buildingid.pos.x,buildingid.pos.y,buildingid.pos.z,capid,valve);
			}
		}
	}
	float capLerp;
	Vector3 capTargetPos;
	Quaternion capTargetRot;
	IEnumerator DoMove(){
		capLerp=0f;
		while(true){
			if (capLerp>=1f){
				capLerp=0f;
				TCap.localPosition=capTargetPos;
				TCap.localRotation=capTargetRot;
				yield break;
			}
			// Each frame moves a growing fraction of the remaining distance, which rises by 10 per
			// second, so the cap settles in about a tenth of a second and then snaps to the
			// target.
			TCap.localPosition=Vector3.Lerp(TCap.localPosition,capTargetPos,capLerp);
			TCap.localRotation=Quaternion.Lerp(TCap.localRotation,capTargetRot,capLerp);
			yield return null;
			capLerp+=Time.deltaTime*10f;
		}
	}
	public void SetValve(float pv){
		valve=pv;
		UpdCap(false);
	}
	public void Filling(){
		filling=true;
		// Marks the cap as receiving fluid for three frames, so `Update` doesn't stop the sound or
		// emission while another stream fills it.
		fillingV=3;
	}
	public void PlayFillSound(){
		PlayFillSound(1f);
	}
	public void PlayFillSound(float v){
		SSource.loop=false;
		SSource.volume=maxVolume*v;
		if (!SSource.isPlaying){
			SSource.Play();
		}
	}
	float tempF;
	float tempAmount;
	float tempFloat;
	public bool noText;

	public bool noAngle;
	public bool noPour;
	public string GetCapString(){
		if (noText){
			capString="";
		}else{
			tempAmount=Tank.F.GetAmount();
			if (tempAmount>.05f){
				string v=mainscript.SRound(tempAmount,"{0:0.0}");
				// Drops a trailing ".0" together with its separator, so "12.0" becomes "12" while
				// "12.5" stays; the same trimmed strings are compared to decide whether to show
				// "full".
				if (v[v.Length-1]=='0'){
					v=v.Substring(0,v.Length-2);
				}
				string m=mainscript.SRound(Tank.F.maxC,"{0:0.0}");
				if (m[m.Length-1]=='0'){
					m=m.Substring(0,m.Length-2);
				}
				bool f=false;
				if (v==m){
					f=true;
				}
				capString=(hasName?ls.l.g(nameText)+": \n":"")+v+(f?" "+ls.l.g(ls.w.liter)+" "+ls.l.g(ls.w.full):" / "+m+" "+ls.l.g(ls.w.liter));
				foreach (mainscript.fluid f1 in Tank.F.fluids){
					tempF=Tank.F.GetPercent(f1.type)*100f;
					// Fluids under 1% of the mix are left out of the list.
					if (tempF>=1f){
						capString=capString+"\n"+mainscript.SRound(tempF,"{0:0}")+ls.l.g(ls.w.percent)+" "+ls.l.g(mainscript.M.fluids[(int)f1.type].lname);
					}
				}
			}else{
				capString=(hasName?ls.l.g(nameText)+": \n":"")+ls.l.g(ls.w.empty);
			}
		}
		return capString;
	}
	void Update(){
		if (Tank==null){return;}
		if (fillingV>0){
			fillingV--;
		}else{
			filling=false;
		}
		if (V>0){
			V--;
		}else{
			psc.bounce=bounce;
			psc.dampen=dampen;
		}
		// The angle is 0 when the cap points straight up and 180 when it points down.
		angle=Vector3.Angle(Vector3.up,transform.forward);
		cLerp=Mathf.InverseLerp(0f,Tank.F.maxC,Tank.F.GetAmount());
		if (noAngle){
			angLerp=1f;
		}else{
			// A full tank pours from `defPourAngle`, and an empty one needs 100 degrees; with 60
			// and a half-full tank the threshold is 80, and a tilt of 115 gives angLerp
			// (115−80)/(150−80) = 0.5.
			pourAngle=Mathf.Lerp(defPourAngle,100f,1f-cLerp);	
			angLerp=Mathf.InverseLerp(pourAngle,defPourAngle+90f,angle);
			if (angle>90f){
				// Past horizontal, flow is at least the share of the way to fully inverted, so an
				// upside-down container always flows fully.
				tempFloat=Mathf.InverseLerp(90f,180f,angle);
				if (tempFloat>angLerp){angLerp=tempFloat;}
			}
		}
		speed=angLerp*flowA*valve*mainscript.M.pourSpeed;
		if (valve<0.000001f){valve=0f;}
		if (angle>pourAngle || noAngle){
			if (valve>0f && !noPour && !tube){
				if (Tank.F.GetAmount()>0f){
					psmain.startSpeed=Mathf.Lerp(0f,maxSpeed,cLerp*angLerp);
					if (BforceColor){
						psmain.startColor=Color.Lerp(Tank.F.GetColor(),forceColor,forceColorM);
					}else{
						psmain.startColor=Tank.F.GetColor();
					}
					em.rateOverTime=Mathf.Lerp(minRate,maxRate,speed);
					em.rateOverDistance=Mathf.Lerp(minRate,maxRate,speed)*2f;
					em.enabled=true;
					// The amount removed this frame is left in `poured` for the detection script
					// to add to the receiving tank.
					poured=speed*Time.deltaTime;
					Tank.F.ChangeWithoutMix(-poured);
					Tank.Upd(false);
					SSource.volume=Mathf.InverseLerp(mainscript.M.minPourSpeedSound,mainscript.M.maxPourSpeedSound,speed);
					if (!SSource.isPlaying){
						SSource.Play();
					}
				}else{
					em.enabled=false;
					poured=0f;
					SSource.Stop();
				}
			}else{
				if (!filling){
					em.enabled=false;
					poured=0f;
					SSource.Stop();
				}
			}
		}else{
			if (!filling){
				em.enabled=false;
				poured=0f;
				SSource.Stop();
			}
		}
	}
}
