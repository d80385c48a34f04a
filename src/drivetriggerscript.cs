/*
 * Holds a carscript reference in Car and has no behavior.
 */
using UnityEngine;

public class drivetriggerscript : MonoBehaviour {

    public carscript Car;
	
}
