/*
 * Save slot row that shows the day and new game plus level and forwards load and delete requests,
 * with its slot number, to MainMenuPanel.
 */
using LFG_50;
using UnityEngine;
using UnityEngine.UI;

public class LoadGameSlot : GameSlot {
	public Text dayLabel;
	public Text prestigeLabel;
	public GameObject ngPlusIndicator;

	public HealthBarController HealthBar0;
	public HealthBarController HealthBar1;
	public HealthBarController HealthBar2;
	public HealthBarController HealthBar3;

	public void loadGame(){
		// MainMenuPanel is looked up on the grandparent, so the slot must sit exactly two levels
		// below it.
		transform.parent.parent.GetComponent<MainMenuPanel>().loadGame(slotNumber);
	}
	public void deleteGame(){
		transform.parent.parent.GetComponent<MainMenuPanel>().deleteGameSlot(slotNumber);
	}

	public void updateDayLabel(int dayNumber){
		dayLabel.text = "DAY " + dayNumber;
	}

	public void updateNgPlusIndicator(int prestigeNumber){
		if(prestigeNumber > 0){
			ngPlusIndicator.SetActive(true);
			prestigeLabel.text = prestigeNumber.ToString();
		}else{
			ngPlusIndicator.SetActive(false);
		}
	}
}
