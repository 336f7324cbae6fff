/*
 * Holds the player's item counts and applies item effects. getNumber and setItem map each
 * InventoryItem to its field, and loot() writes to GameManager's inventory_, not to the instance
 * it is called on. Most item uses lower a count and raise an EventDispatcher event. save and load
 * persist the counts through ES2 under one tag per field.
 */
using UnityEngine;


[System.Serializable]
public class Inventory
{
    public GameObject explosionAnim_;

    public int bombs_;
    public int health_potions_;
    public int mana_potions_;
    public int armor_packs_;
    public int dragon_stone_;
    public int mana_;
    public int gems_;
	
    /// <summary>
    /// Sharp has no count of its own: loot() turns it into a gem, and getNumber returns 0 for it,
    /// as it does for None.
    /// </summary>
    public enum InventoryItem {None, Bomb, Mana, Gem, HealthPotion, ManaPotion, Armor_Pack, Sharp, CallDragon };


    public Inventory() {
        bombs_ = 0;
        mana_ = 0;
        health_potions_ = 0;
        mana_potions_ = 0;
        armor_packs_ = 0;
        gems_ = 0;
        dragon_stone_ = 0;
    }

    public void loot(InventoryItem loot_){
        if (loot_ != InventoryItem.Sharp){
            // Each loot is counted, then its item rises by one, capped at 3, or at 1 for
            // CallDragon. E.g. a fourth bomb still leaves three, and a second dragon stone leaves
            // one.
            GameManager.Instance.count(Constants.kCount_Loot, 1);
            int items = Mathf.Max(0, GameManager.Instance.inventory_.getNumber(loot_));
            items ++;
            int limit = (loot_ == InventoryItem.CallDragon) ? 1: 3;
            items = Mathf.Min(items, limit);
            GameManager.Instance.inventory_.setItem( loot_, items);
        } else {
            int gems = GameManager.Instance.inventory_.gems_;
            // A Sharp adds one gem, up to kTower_RequiredGems_Number; at the cap the count stays
            // there. Listeners are told of the new gem total.
            GameManager.Instance.inventory_.gems_ = (Mathf.Max(0, gems + 1) > Constants.kTower_RequiredGems_Number)? Constants.kTower_RequiredGems_Number: gems + 1;
            EventDispatcher.onUpdateGem();
        }
    }

    public void reset(){
        bombs_ = 0;
        mana_ = 0;
        health_potions_ = 0;
        mana_potions_ = 0;
        armor_packs_ = 0;
        gems_ = 0;
        dragon_stone_ = 0;
    }

    public int getNumber(InventoryItem item){
        switch (item){
            case InventoryItem.Bomb: return bombs_; 			
            case InventoryItem.HealthPotion: return health_potions_; 
            case InventoryItem.ManaPotion: return mana_potions_; 
            case InventoryItem.Armor_Pack: return armor_packs_; 
            case InventoryItem.Mana: return mana_; 
            case InventoryItem.Gem: return gems_; 
            case InventoryItem.CallDragon: return dragon_stone_; 
            default: return 0;
        }
    }

    public void setItem(InventoryItem item, int amount){
        switch (item){
            case InventoryItem.Bomb: bombs_ = amount; break; 
            case InventoryItem.HealthPotion: health_potions_ = amount; break; 
            case InventoryItem.ManaPotion: mana_potions_ = amount; break; 
            case InventoryItem.Armor_Pack: armor_packs_ = amount; break; 
            case InventoryItem.Mana: mana_ = amount; break; 
            case InventoryItem.Gem: gems_ = amount; break; 
            case InventoryItem.CallDragon: dragon_stone_ = amount; break; 
        }
    }

    /// <summary>
    /// A count of zero or below does nothing. Mana and Gem can pass this check but have no case, so
    /// nothing changes for them.
    /// </summary>
    public void useItem(InventoryItem item){
        if (getNumber(item) <= 0) 
            return;

        switch (item){
            case InventoryItem.Armor_Pack: useArmorPack(); break; 
            case InventoryItem.Bomb: useBomb(); break; 
            case InventoryItem.HealthPotion: useHealthPotion(); break; 
            case InventoryItem.ManaPotion: useManaPotion(); break; 
            case InventoryItem.CallDragon: callDragon(); break; 
        }
    }

    private void useBomb(){
        WorldManager.Instance.startBombExplosion();
        AudioManager.Instance.play(AudioManager.Channel.Sound,  AudioManager.Instance.fx_bomb);
        // Lowers the count by one and clamps it at zero, although useItem has already ensured it
        // was positive.
        bombs_--;
        bombs_ = Mathf.Max(0, bombs_);        
        EventDispatcher.onDamageAll(Constants.kEffect_Bomb_Damage);
    }

    private void useArmorPack(){
        AudioManager.Instance.play(AudioManager.Channel.Sound,  AudioManager.Instance.fx_equip);
        armor_packs_--;
        armor_packs_ = Mathf.Max(0, armor_packs_);
        EventDispatcher.onFillEquipment();
    }

    private void useHealthPotion(){
        AudioManager.Instance.play(AudioManager.Channel.Sound,  AudioManager.Instance.fx_heal);
        health_potions_--;
        health_potions_ = Mathf.Max(0, health_potions_);

        // Heals the dude by half the value returned by maxHealth(0).
        EventDispatcher.onHealDude(GameManager.Instance.maxHealth(0) / 2);
    }

    private void useManaPotion(){        
        mana_potions_--;
    }

    private void callDragon(){
        // At night the stone is spent and the call event is raised; by day nothing happens and the
        // stone is kept.
        if (!WorldManager.Instance.isDay()){ //CALLING A DRAGON AT NIGHT
            dragon_stone_--;
            dragon_stone_ = Mathf.Max(0, dragon_stone_);

            EventDispatcher.onCallDragon();
        }
    }

    /// <summary>
    /// Each count goes to its own tag in the same ES2 path, and load reads the same tags, so a tag
    /// renamed here must also be renamed there. Gems use the tag gem_number_.
    /// </summary>
    public void save(string path){
        ES2.Save(health_potions_, path + "?tag=health_potions_");
        ES2.Save(mana_potions_, path + "?tag=mana_potions_");
        ES2.Save(armor_packs_, path + "?tag=armor_packs_");
        ES2.Save(dragon_stone_, path + "?tag=dragon_stone_");
        ES2.Save(mana_, path + "?tag=mana_");
        ES2.Save(gems_, path + "?tag=gem_number_");
    }
    
    public void load(string path){
        health_potions_ = ES2.Load<int>(path + "?tag=health_potions_");
        mana_potions_ = ES2.Load<int>(path + "?tag=mana_potions_");
        armor_packs_ = ES2.Load<int>(path + "?tag=armor_packs_");
        dragon_stone_ = ES2.Load<int>(path + "?tag=dragon_stone_");
        mana_ = ES2.Load<int>(path + "?tag=mana_");
        gems_ = ES2.Load<int>(path + "?tag=gem_number_");
    }

	/// <summary>
	/// Sharp shares the gem path. Items with no entry, such as Mana or ManaPotion, get an empty
	/// string.
	/// </summary>
	public static string GetResourcesPath(InventoryItem item) {
		switch (item){
		    case InventoryItem.Bomb:       return Constants.kPath_Bomb;
		    case InventoryItem.HealthPotion:       return Constants.kPath_Potion;
		    case InventoryItem.Armor_Pack:       return Constants.kPath_ArmorPack;
		    case InventoryItem.Gem:       return Constants.kPath_Gem;
            case InventoryItem.Sharp:       return Constants.kPath_Gem;
		    case InventoryItem.CallDragon:       return Constants.kPath_CallDragon;
		    default:                            return string.Empty;
		}
	}
} 
