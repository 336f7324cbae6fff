/*
 * Runs the two-step delete flow for a save slot. startDeleteAction records the parent
 * LoadGameSlot's number and swaps the icon for the confirmation; deleteGame or cancelDeleteGame
 * then plays a sound and swaps them back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LFG_50;

public class DeleteConfirmationPanel : MonoBehaviour {

	public GameObject confirmation;
	public GameObject normalIcon;
	public void deleteGame(){
		MainMenuPanel.instance.deleteGameConfirmation();
		AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_advance );
		confirmation.SetActive(false);
		normalIcon.SetActive(true);
	}
	public void cancelDeleteGame(){
		AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_back );
		confirmation.SetActive(false);
		normalIcon.SetActive(true);
	}
	public void startDeleteAction(){
		AudioManager.Instance.play( AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_back );
		// This must run before deleteGame, whose confirmation call acts on the slot recorded here.
		MainMenuPanel.instance.setSlotToBeDeleted(GetComponentInParent<LoadGameSlot>().slotNumber);
		confirmation.SetActive(true);
		normalIcon.SetActive(false);
	}
}
