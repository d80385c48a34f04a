/*
 * Each frame, refreshes debug text from the assigned car: speed, fuel, distance, gear, engine rpm
 * and temperature, showing dashes when the car has no tank or engine.
 */
using UnityEngine;

public class carDebugCanvScript : MonoBehaviour{
	public carscript car;
	public UnityEngine.UI.Text Tsteer;
	public UnityEngine.UI.Text Tkmh;
	public UnityEngine.UI.Text TTank;
	public UnityEngine.UI.Text TDistance;
	public UnityEngine.UI.Text Thandbrake;
	public UnityEngine.UI.Text Tbrake;
	public UnityEngine.UI.Text Tclutch;
	public UnityEngine.UI.Text Tthrottle;
	public UnityEngine.UI.Text Tgear;
	public UnityEngine.UI.Text TmotorRpm;
	public UnityEngine.UI.Text Ttemp;
	void Update(){
		// The format rounds and pads to three digits, so 7.6 shows as 008.
		Tkmh.text=string.Format("{0:000}",car.speed);
		if(car.Tank!=null){
			TTank.text=string.Format("{0:00.0000}/{1:00} l",car.Tank.F.GetAmount(),car.Tank.F.maxC);
		}else{
			TTank.text="---- l";
		}
		TDistance.text=string.Format("{0:000.000} km",car.distance);
		// Gears outside -1 to 6 match no case and leave the previous text in place.
		switch(car.gear){
			case -1:Tgear.text="R";break;
			case  0:Tgear.text="N";break;
			case  1:Tgear.text="1";break;
			case  2:Tgear.text="2";break;
			case  3:Tgear.text="3";break;
			case  4:Tgear.text="4";break;
			case  5:Tgear.text="5";break;
			case  6:Tgear.text="6";break;
		}
		if(car.Engine == null){
			TmotorRpm.text="----";
			Ttemp.text="---";
		}else{
			TmotorRpm.text=string.Format("{0:0000}",car.Engine.rpm);
			Ttemp.text=string.Format("{0:0.00}",car.Engine.temp);
		}
	}
}
