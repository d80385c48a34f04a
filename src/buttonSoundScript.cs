/*
 * Turns pointer events on a UI element into buttonSoundMain calls for its buttonType. Start looks
 * up whichever Toggle, Button, Slider or TMP_Dropdown sits on the same object. Every handler stays
 * silent while any control that was found is not interactable. Press and release play the down and
 * up sounds, and enter and exit play the touch sounds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class buttonSoundScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler{
	public buttonSoundMain.buttonTypes buttonType;
	public bool toggle;
	public bool invertToggle;
	public GameObject toggleObj;
	Toggle Utoggle;
	Button UButton;
	Slider USlider;
	TMP_Dropdown UDropdown;
    void Start(){
		Utoggle=GetComponent<Toggle>();
		UButton=GetComponent<Button>();
		USlider=GetComponent<Slider>();
		UDropdown=GetComponent<TMP_Dropdown>();
    }
    public void OnPointerUp(PointerEventData eventData){
		if(Utoggle!=null)if(!Utoggle.interactable)return;
		if(UButton!=null)if(!UButton.interactable)return;
		if(USlider!=null)if(!USlider.interactable)return;
		if(UDropdown!=null)if(!UDropdown.interactable)return;
		// For toggles the press plays nothing, and the release sound follows toggleObj's active
		// state. With invertToggle off, an active toggleObj gives the down sound and an inactive
		// one the up sound; invertToggle swaps them.
		if(toggle){
			if(invertToggle){
				if(toggleObj.activeSelf)buttonSoundMain.SoundUp(buttonType);
				else buttonSoundMain.SoundDown(buttonType);
			}else{
				if(toggleObj.activeSelf)buttonSoundMain.SoundDown(buttonType);
				else buttonSoundMain.SoundUp(buttonType);
			}
		}else{
			buttonSoundMain.SoundUp(buttonType);
		}
	}
	public void OnPointerDown(PointerEventData eventData){
		if(Utoggle!=null)if(!Utoggle.interactable)return;
		if(UButton!=null)if(!UButton.interactable)return;
		if(USlider!=null)if(!USlider.interactable)return;
		if(UDropdown!=null)if(!UDropdown.interactable)return;
		if(!toggle)buttonSoundMain.SoundDown(buttonType);
	}
	public void OnPointerEnter(PointerEventData eventData){
		if(Utoggle!=null)if(!Utoggle.interactable)return;
		if(UButton!=null)if(!UButton.interactable)return;
		if(USlider!=null)if(!USlider.interactable)return;
		if(UDropdown!=null)if(!UDropdown.interactable)return;
		buttonSoundMain.SoundTDown(buttonType);
	}
	public void OnPointerExit(PointerEventData eventData){
		if(Utoggle!=null)if(!Utoggle.interactable)return;
		if(UButton!=null)if(!UButton.interactable)return;
		if(USlider!=null)if(!USlider.interactable)return;
		if(UDropdown!=null)if(!UDropdown.interactable)return;
		buttonSoundMain.SoundTUp(buttonType);
	}
}
