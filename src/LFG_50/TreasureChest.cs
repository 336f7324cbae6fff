/*
 * Loot chest entity. initTreasure readies it with an optional forced item, getLoot marks it opened
 * and picks the item, and onTreasureOpened flags it gone.
 */
using UnityEngine;

namespace LFG_50
{
    public class TreasureChest : WorldEntity
    {
        public enum Probabilities
        {
            Rare,
            Uncommon,
            Common
        }

        public bool opened_ = false;

        private Inventory.InventoryItem force_loot_;

        /// <summary>
        /// Both flags are reset so a reused chest starts closed; passing None makes the loot
        /// random.
        /// </summary>
        public void initTreasure(Inventory.InventoryItem loot)
        {
            gone_ = false;
            opened_ = false;
            force_loot_ = loot;
        }

        public void onTreasureOpened()
        {
            gone_ = true;
        }

        public Inventory.InventoryItem getLoot()
		{
            AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_open);

			Inventory.InventoryItem item = Inventory.InventoryItem.None;
			opened_ = true;

			// The rate doubles after day 20 and again after day 40, so a base of 0.05 would become
			// 0.1 on day 30 and 0.2 on day 45.
			float rareness_modifier = Constants.kTreasure_GemDropRate;

			if (GameManager.Instance.day_number_ > 20) rareness_modifier *= 2;
			if (GameManager.Instance.day_number_ > 40) rareness_modifier *= 2;

            if (force_loot_ != Inventory.InventoryItem.None)
            {
                item = force_loot_;
            }
            else if (GameManager.Instance.inventory_.gems_ < Constants.kTower_RequiredGems_Number && Random.value < rareness_modifier * Constants.kDebug_GemDrop_Day_Multiplier)
            {
                item = Inventory.InventoryItem.Sharp;
            }
            else
            {
                float prob = Random.value;
                item = GetLoot(prob);
            }
			 return item;
        }

        /// <summary>
        /// The thresholds are cumulative and must rise from rare to common; a roll at or above the
        /// common one yields None.
        /// </summary>
        public static Inventory.InventoryItem GetLoot(float prob)
        {
            if (prob < Constants.kTreasure_Probabilities_Rare)
            {
                return Inventory.InventoryItem.Bomb;
            }
            else if (prob < Constants.kTreasure_Probabilities_Uncommon)
            {
                return Inventory.InventoryItem.Armor_Pack;
            }
            else if (prob < Constants.kTreasure_Probabilities_Common)
            {
                return Inventory.InventoryItem.HealthPotion;
            }

            return Inventory.InventoryItem.None;
        }

        public override void changeState(EntityState new_state)
        {
            current_state_ = new_state;
            // Only Opened drives the animator; other states are just stored.
            switch (new_state)
            {
                case EntityState.Opened:
                    animator_.SetTrigger(Constants.kParam_Open);
                    break;
            }

            current_state_ = new_state;
        }
    }
}
