using UnityEngine;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class SpellsAndScrip: MonoBehaviour 
{
	public static SpellsAndScrip Instance;
	public float instantSpellEffectDuration = 0.5f;
	public Animator SpellAnimator;
	public Animator ItemAnimator;
	public GameObject SpellContainer;
	public GameObject SpellContainerBorder;
	public GameObject Spells;
	public GameObject SpellEnabledFreeze;
	public GameObject SpellEnabledAccelerate;
	public GameObject ItemDragon;
	public GameObject ItemDragonUsage;
	public GameObject ItemBomb;
	public GameObject ItemBombUsage1;
	public GameObject ItemBombUsage2;
	public GameObject ItemBombUsage3;
	public GameObject ItemSwordShield;
	public GameObject ItemSwordShieldUsage1;
	public GameObject ItemSwordShieldUsage2;
	public GameObject ItemSwordShieldUsage3;
	public GameObject ItemPotion;
	public GameObject ItemPotionUsage1;
	public GameObject ItemPotionUsage2;
	public GameObject ItemPotionUsage3;
	public GameObject rigtItems;
	public bool potionDiscovered;
	public bool bombDiscovered;
	public bool swordShieldDiscovered;
	public bool dragonDiscovered;
	GameObject TempEnabledSpell;
	bool expandSpellContainer = false;
	bool isDay = true;
	bool enableItemsFlag = false;
	bool locked = false;
	bool closingSpellsAnimFlag = false;
	
	private void Awake()
	{
		Instance = this;
		RegisterEvents();
		gameObject.SetActive(false);
	}

	void RegisterEvents()
	{
		EventDispatcher.OnManaUpdatedHandler += UpdateSpellState;
		EventDispatcher.OnLoadGameHandler += UpdateInterfaceOnLevelChange;
		EventDispatcher.OnNewGamePlusHandler += UpdateInterfaceOnLevelChangePlusReset;
		EventDispatcher.OnStartNewGameHandler += UpdateInterfaceOnLevelChange;
		EventDispatcher.OnContinueGameHandler += UpdateInterfaceOnLevelChangePlusReset;
		EventDispatcher.OnLoadGameHandler += UpdateInterfaceOnLoad;
		EventDispatcher.OnDayChangedHandler += UpdateDayNight;
		EventDispatcher.OnBuildingUpdatedHandler += CheckForTowerComplete;
		EventDispatcher.OnDamageAllHandler += UpdateBombState;
		EventDispatcher.OnFillEquipmentHandler += UpdateSwordAndShieldState;
		EventDispatcher.OnHealDudeHandler += UpdatePotionState;
		EventDispatcher.OnCallDragonHandler += UpdateDragonCallState;
		EventDispatcher.OnItemLootedHandler += UpdateDiscoveredItems;
		EventDispatcher.OnTileMovementEndedHandler += NightTransitionEnded;
		EventDispatcher.OnExitGameHandler += BackToMenuHandler;
	}

	public void resetDiscoveries()
	{
		dragonDiscovered = false;
		potionDiscovered = false;
		swordShieldDiscovered = false;
		bombDiscovered = false;
		UpdateSpellsAndItemsState();
	}

	private void UpdateSpellsAndItemsState()
	{
		EnableMagic();
		UpdateDragonCallState();
		UpdateBombState(0);
		UpdateSwordAndShieldState();
		UpdatePotionState(0);
	}

	private void BackToMenuHandler()
	{
		SpellAnimator.Stop();
		ItemAnimator.Stop();
		rigtItems.SetActive(false);
		Spells.SetActive(false);
	}

	private void UpdateDiscoveredItems()
	{
		if(GameManager.Instance.inventory_.dragon_stone_ > 0)
			dragonDiscovered = true;
		if(GameManager.Instance.inventory_.health_potions_ > 0)
			potionDiscovered = true;
		if(GameManager.Instance.inventory_.armor_packs_ > 0)
			swordShieldDiscovered = true;
		if(GameManager.Instance.inventory_.bombs_ > 0)
			bombDiscovered = true;

		UpdateSpellsAndItemsState();
	}
	//------------------------------------------------------
	private void UpdateDragonCallState ()
	{
		if(dragonDiscovered)
			ItemDragon.SetActive(true);
		else
			ItemDragon.SetActive(false);
		
		if(GameManager.Instance.inventory_.dragon_stone_ > 0)
			ItemDragonUsage.SetActive(true);
		else
			ItemDragonUsage.SetActive(false);
	}
	
	//------------------------------------------------------
	private void UpdateBombState (int bomb)
	{
		if(bombDiscovered)
			ItemBomb.SetActive(true);
		else
			ItemBomb.SetActive(false);

		switch (GameManager.Instance.inventory_.bombs_) 
		{
		case 3:
			ItemBombUsage3.SetActive(true);
			ItemBombUsage2.SetActive(true);
			ItemBombUsage1.SetActive(true);
			break;
		case 2:
			ItemBombUsage3.SetActive(false);
			ItemBombUsage2.SetActive(true);
			ItemBombUsage1.SetActive(true);
			break;
		case 1:
			ItemBombUsage3.SetActive(false);
			ItemBombUsage2.SetActive(false);
			ItemBombUsage1.SetActive(true);
			break;
		case 0:
			ItemBombUsage3.SetActive(false);
			ItemBombUsage2.SetActive(false);
			ItemBombUsage1.SetActive(false);
			break;
		default:
			Debug.LogError("To many items in inventory"); 
			break;
		}
	}
	//------------------------------------------------------
	private void UpdateSwordAndShieldState ()
	{
		if(swordShieldDiscovered)
			ItemSwordShield.SetActive(true);
		else
			ItemSwordShield.SetActive(false);

		switch (GameManager.Instance.inventory_.armor_packs_) 
		{
		case 3:
			ItemSwordShieldUsage3.SetActive(true);
			ItemSwordShieldUsage2.SetActive(true);
			ItemSwordShieldUsage1.SetActive(true);
			break;
		case 2:
			ItemSwordShieldUsage3.SetActive(false);
			ItemSwordShieldUsage2.SetActive(true);
			ItemSwordShieldUsage1.SetActive(true);
			break;
		case 1:
			ItemSwordShieldUsage3.SetActive(false);
			ItemSwordShieldUsage2.SetActive(false);
			ItemSwordShieldUsage1.SetActive(true);
			break;
		case 0:
			ItemSwordShieldUsage3.SetActive(false);
			ItemSwordShieldUsage2.SetActive(false);
			ItemSwordShieldUsage1.SetActive(false);
			break;
		default:
			Debug.LogError("To many items in inventory"); 
			break;
		}
	}
	//------------------------------------------------------
	private void UpdatePotionState (int heal)
	{
		if(potionDiscovered)
			ItemPotion.SetActive(true);
		else
			ItemPotion.SetActive(false);
		
		switch (GameManager.Instance.inventory_.health_potions_) 
		{
		case 3:
			ItemPotionUsage3.SetActive(true);
			ItemPotionUsage2.SetActive(true);
			ItemPotionUsage1.SetActive(true);
			break;
		case 2:
			ItemPotionUsage3.SetActive(false);
			ItemPotionUsage2.SetActive(true);
			ItemPotionUsage1.SetActive(true);
			break;
		case 1:
			ItemPotionUsage3.SetActive(false);
			ItemPotionUsage2.SetActive(false);
			ItemPotionUsage1.SetActive(true);
			break;
		case 0:
			ItemPotionUsage1.SetActive(false);
			ItemPotionUsage2.SetActive(false);
			ItemPotionUsage3.SetActive(false);
			break;
		default:
			Debug.LogError("To many items in inventory"); 
			break;
		}
	}
	//------------------------------------------------------
	private void CheckForTowerComplete(Building b)
	{
		EnableMagic();
	}
	//------------------------------------------------------
	private void UpdateSpellState(int manaValue)
	{
		EnableMagic();
	}
	//------------------------------------------------------
	public void HideSpells()
	{
		Spells.SetActive(false);
		closingSpellsAnimFlag = false;
	}
	//------------------------------------------------------
	void EnableMagic()
	{
		if(WorldManager.Instance.getBuilding(Building.BuildingType.Tower).current_level_ >= 0)
		{
			SpellContainerBorder.SetActive(true);
			if (expandSpellContainer)
			{
				Spells.SetActive(true);
				SpellContainer.SetActive(false);
				SpellContainerBorder.SetActive(false);
			}
			else
			{
				if (GameManager.Instance.inventory_.mana_ > 0)
				{
					SpellContainer.SetActive(true);
				}
				else
				{
					SpellContainer.SetActive(false);
				}
				if (!closingSpellsAnimFlag)
				{
					SpellAnimator.SetTrigger("CloseContainer");
					closingSpellsAnimFlag = true;
				}
			}
		}
		else
		{
			SpellAnimator.SetTrigger("CloseContainer");
			closingSpellsAnimFlag = true;
			SpellContainerBorder.SetActive(false);
			SpellContainer.SetActive(false);
		}
	}
	//------------------------------------------------------
	void UpdateDayNight(int dayNight)
	{
		lockInput();

		if (dayNight == (int)WorldManager.DayCycleType.Night)		// Night
		{
			ItemDragon.GetComponent<Button>().interactable = true;
			enableItemsFlag = true;
			isDay = false;
			Invoke ("NightTransitionEnded", 3.0f);
		}
		else					// Day
		{
			ItemDragon.GetComponent<Button>().interactable = false;
			ItemAnimator.SetTrigger("CloseContainer");
			Invoke("OnItemDisableLastFrame", 0.5f);
			enableItemsFlag = false;
			isDay = true;
		}

		UpdateSpellsAndItemsState();
	}
	//------------------------------------------------------
	void NightTransitionEnded()
	{
		CancelInvoke("NightTransitionEnded");
		
		if (enableItemsFlag)
		{
			ItemAnimator.SetTrigger("OpenContainer");
			rigtItems.SetActive(true);
		}
		
		unlockInput();
	}
	//------------------------------------------------------
	public void OnItemDisableLastFrame()
	{
		rigtItems.SetActive(false);
		unlockInput();
	}

	//------------------------------------------------------
	void UpdateInterfaceOnLoad()
	{
		SpellContainer.GetComponent<Button>().interactable = true;
		UpdateInterfaceOnLevelChange();
	}
	void UpdateInterfaceOnLevelChangePlusReset()
	{
		SpellAnimator.Stop();
		ItemAnimator.Stop();
		rigtItems.SetActive(false);
		Spells.SetActive(false);
		UpdateInterfaceOnLevelChange();
	}
	//------------------------------------------------------
	void UpdateInterfaceOnLevelChange()
	{
		ResetTempSpell();
		ItemAnimator.SetTrigger("CloseContainer");
		SpellAnimator.SetTrigger("CloseContainer");
		Invoke("OnItemDisableLastFrame", 0.5f);
		expandSpellContainer = false;
		closingSpellsAnimFlag = true;
		SpellContainer.SetActive(false);
		SpellContainerBorder.SetActive(false);
		SpellContainer.GetComponent<Image>().color = new Color(1,1,1,1);
		SpellContainerBorder.GetComponent<Image>().color = new Color(1,1,1,1);
		SpellEnabledFreeze.GetComponent<Image>().color = new Color(1,1,1,0);
		SpellEnabledAccelerate.GetComponent<Image>().color = new Color(1,1,1,0);
		if (!isDay)
			ItemDragon.GetComponent<Button>().interactable = true;
		else
			ItemDragon.GetComponent<Button>().interactable = false;

		UpdateSpellsAndItemsState();
	}
	//------------------------------------------------------
	void ResetTempSpell()
	{
		if (TempEnabledSpell != null)
		{
			TempEnabledSpell.SetActive(false);
		}
		CancelInvoke("DisableSpellEffect");
		CancelInvoke("StartSpellFade");
	}
	//------------------------------------------------------
	void DisplaySpellEffectForSeconds (float seconds, GameObject Image)
	{
		ResetTempSpell();
		TempEnabledSpell = Image;
		TempEnabledSpell.SetActive(true);
		SpellAnimator.SetTrigger("SpellActive");
		Invoke ("StartSpellFade", seconds - 2.1f);
		Invoke ("DisableSpellEffect", seconds);
	}
	//------------------------------------------------------
	void StartSpellFade ()
	{
		SpellAnimator.SetTrigger("DeactivateSpell");
	}
	//------------------------------------------------------
	void DisableSpellEffect ()
	{
		TempEnabledSpell.SetActive(false);
	}
	//------------------------------------------------------
	public void lockInput()
	{
		locked = true;
	}
	//------------------------------------------------------
	public void unlockInput()
	{
		locked = false;
	}
	//------------------------------------------------------
	// Button Handlers
	//------------------------------------------------------
	public void OnSpellContainerButtonClicked()
	{
		if(GameManager.Instance.inventory_.mana_ <= 0)
			return;
		
		expandSpellContainer = true;
		SpellAnimator.SetTrigger("OpenContainer");
		UpdateSpellsAndItemsState();
	}
	
	//------------------------------------------------------
	public void OnSpellButtonClicked (int spell)
	{				
		expandSpellContainer = false;
		closingSpellsAnimFlag = true;
		
		if(!locked)
		{
			switch(spell)
			{
			case 0:
				WorldManager.Instance.castFreezeTime();
				DisplaySpellEffectForSeconds(Constants.kEffect_Spell_Freeze_Duration, SpellEnabledFreeze);
				break;
			case 1:
				WorldManager.Instance.castHaste();
				DisplaySpellEffectForSeconds(Constants.kEffect_Spell_Haste_Duration, SpellEnabledAccelerate);
				break;
			case 2:
				WorldManager.Instance.castPhaseChange();
				lockInput();
				break;
			case 3:
				WorldManager.Instance.castResetBoard();
				break;
			default:
				Debug.LogError("Spell Non existant");
				break;
			}
			SpellAnimator.SetTrigger("CloseContainer");
			UpdateSpellsAndItemsState();
		}
	}

	//------------------------------------------------------
	public void OnDragonButtonClicked()
	{
		if(!locked)
		{
			GameManager.Instance.inventory_.useItem(Inventory.InventoryItem.CallDragon);
		}
	}
	
	//------------------------------------------------------
	public void OnBombButtonClicked ()
	{
		if(!locked)
		{
			GameManager.Instance.inventory_.useItem(Inventory.InventoryItem.Bomb);
		}
	}
	
	//------------------------------------------------------
	public void OnSwordShieldButtonClicked ()
	{
		if(!locked)
		{
			GameManager.Instance.inventory_.useItem(Inventory.InventoryItem.Armor_Pack);
		}
	}
	
	//------------------------------------------------------
	public void OnPottionButtonClicked ()
	{
		if(!locked)
		{
			GameManager.Instance.inventory_.useItem(Inventory.InventoryItem.HealthPotion);
		}
	}

	//------------------------------------------------------
	public void save(string path)
	{
		ES2.Save(potionDiscovered, path + "?tag=potions_discovered_" );
		ES2.Save(bombDiscovered, path + "?tag=bombs_discovered_" );
		ES2.Save(swordShieldDiscovered, path + "?tag=swordShield_discovered_" );
		ES2.Save(dragonDiscovered, path + "?tag=dragon_discovered_" );
	}
	//------------------------------------------------------
	public void load(string path)
	{
		potionDiscovered = ES2.Load<bool>(path + "?tag=potions_discovered_" );
		bombDiscovered = ES2.Load<bool>(path + "?tag=bombs_discovered_" );
		swordShieldDiscovered = ES2.Load<bool>(path + "?tag=swordShield_discovered_" );
		dragonDiscovered = ES2.Load<bool>(path + "?tag=dragon_discovered_" );
	}
}
