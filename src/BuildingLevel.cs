/*
 * Tracks one upgrade level of a building. cost_ is the fixed price per resource type, and
 * current_resources_ is a working copy that is counted down as blocks are delivered. getCost,
 * addBlock and isReady each fill the working copy from cost_ on first use, so callers need not
 * call initResources themselves. The level is ready once every remaining amount has reached zero.
 */
using UnityEngine;

[System.Serializable]
public class BuildingLevel
{
	#region === CONSTRUCTOR ===
    public BuildingLevel()
    {
        this.name_ = string.Empty;
        this.daySprite_ = null;
        this.nightSprite_ = null;
        // Priority defaults to 1. The Dude's block search treats a lower value as more urgent.
        this.priority_    =1;
    }
	#endregion

	#region === VARIABLES ===
    public string name_;
    public Sprite daySprite_;
    public Sprite nightSprite_;

    public int     priority_;
    public int tile_mod = -1;
    public BuildingLevel_Cost[] cost_;
	
    public BuildingLevel_Cost[] current_resources_;
    public int required_level_;
    public bool built_;
	#endregion

	#region === INITIALIZATION ===
    public void initResources()
    {
        this.built_ = false;
        // Rebuilding the array discards any delivery progress, so calling this again resets the
        // level's remaining cost to the full price.
        this.current_resources_ = new BuildingLevel_Cost[this.cost_.Length];
        for (int i = 0; i < this.cost_.Length; ++i)
        {
            this.current_resources_[i].resource_type_ = this.cost_[i].resource_type_;
            this.current_resources_[i].amount_ = this.cost_[i].amount_;
        }
    }
	#endregion

	#region === METHODS ===
    public int getCost(Resource.ResourceType type)
    {

        if (this.cost_.Length > 0)
        {
            if (this.current_resources_ == null
               || this.current_resources_.Length == 0)
            {
                this.initResources();
            }
        }
        // Reads the remaining amount, not the original price. A type that has been fully delivered
        // reports 0, the same as a type the level never needed.
        foreach (BuildingLevel_Cost c in this.current_resources_)
        {
            if (c.resource_type_ == type)
            {
                return c.amount_;
            }
        }
        return 0;
        
    }
	
	public void addBlock(Resource.ResourceType type, int amount)
    {
        if (cost_.Length > 0)
        {
            if (current_resources_ == null
               || current_resources_.Length == 0)
            {
                initResources();
            }
        }
        for (int i = 0; i < current_resources_.Length; ++i)
        {
            if (current_resources_[i].resource_type_ == type)
            {
                current_resources_[i].amount_ -= amount;
                // Clamps at zero so over-delivery is not carried over: with 3 remaining, adding 5
                // leaves 0.
                current_resources_[i].amount_ = Mathf.Max(current_resources_[i].amount_, 0);
            }
        }
    }

    public bool isReady()
    {
        if (this.cost_.Length > 0)
        {
            if (this.current_resources_ == null
               || this.current_resources_.Length == 0)
            {
                this.initResources();
                // The call that has to initialize reports not ready even if every cost is zero.
                // Later calls evaluate the amounts.
                return false;
            }
        }
        foreach (BuildingLevel_Cost c in this.current_resources_)
        {
            if (c.amount_ > 0)
            {
                return false;
            }
        }
        // A level with no costs and an empty working array counts as ready.
        return true;
    }
	#endregion
}
