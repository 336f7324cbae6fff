/*
 * Describes a resource in the inspector: its type, night effect, per-level multipliers, day, night
 * and dragon sprites, and monsters to spawn. Each lookup indexes an array by level and falls back
 * when the level is out of range.
 */
using UnityEngine;


public class Resource : MonoBehaviour {
    public enum ResourceType { Hole = -1, Grain = 0, Wood, Stone, Clay, Cloth, Mana};    
    public enum NightEffectType { Spawn= 0, Sword, Shield, DragonAttack };
    public ResourceType type_;
    public NightEffectType night_effect_;    
    public int[] multipliers_;


    public Sprite day_default_sprite_;       //This MUST be set
    public Sprite[] day_sprites_by_level_;   //This should be set, but it's ok if its not
    public Sprite night_default_sprite_;     //Same as day_default_sprite.
    public Sprite[] night_sprites_by_level_; //Same as day_sprites_by_level.
    public Sprite dragon_sprite_;

    public Monster[] monsters_by_level_; //For less than 0 it will return the one at 0.

    public Sprite getDaySpriteByLevel(int level){
        // A level inside the array returns its sprite, or logs an error and returns null if that
        // slot is empty. Out-of-range levels, negatives included, fall back to
        // day_default_sprite_; the night lookup below works the same way.
        if (day_sprites_by_level_.Length > level && level >= 0){
            if (day_sprites_by_level_[level] == null){
                Debug.LogError("Reference to this sprite must be set.");
                return null;
            }
            return day_sprites_by_level_[level];
        }
        return day_default_sprite_;
    }
    
    public Sprite getNightSpriteByLevel(int level){
        if (night_sprites_by_level_.Length > level && level >= 0){
            if (night_sprites_by_level_[level] == null){
                Debug.LogError("Reference to this sprite must be set.");
                return null;
            }
            return night_sprites_by_level_[level];
        }
        return night_default_sprite_;
    }

    public Sprite getDragonSprite(){
        return dragon_sprite_;
    }

    /// <summary>
    /// Negative levels map to slot 0. Levels at or past the array length log an error and return
    /// null, e.g. level 3 on a three-element array.
    /// </summary>
    public Monster getToSpawnMonster(int level){
        if (monsters_by_level_.Length > level){            
            if (monsters_by_level_[Mathf.Max(0, level)]  == null){
                Debug.LogError("Reference to this prefab must be set.");
                return null;
            }
            level = Mathf.Max(0, level);
            return monsters_by_level_[level];
        }
        Debug.LogError("Yo tried to access to a level " + level + ", but this resource " +
                       "only has night effects for " + monsters_by_level_.Length + "levels.");
        return null;
    }
    
    public Building getLinkedBuilding(){
        return WorldManager.Instance.getBuildingByResource(type_);
    }

    /// <summary>
    /// Out-of-range levels, negatives included, give a multiplier of 1.
    /// </summary>
    public int getMultiplier(int level){
        if (level < multipliers_.Length && level >= 0){
            return multipliers_[level];
        }
        return 1;
    }

} 
