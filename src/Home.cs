/*
 * A home whose upgrade depends on the player's level or on another building's level, and whose
 * level sets the resource storage grid in WorldManager on upgrade and load.
 */
using UnityEngine;

public class Home : Building {
	public Building.BuildingType prestige_dependency_type_ = Building.BuildingType.Home;
	public int[] prestige_dependency_levels_;
	public StorageResolution[] storage_dimensions_;
	/// <summary>
	/// Resource readiness is ignored. Without prestige, the player's level must exceed
	/// (current_level_+1)*3: unbuilt needs level 1+, and level 1 needs 7+. With prestige, the
	/// dependency building must reach prestige_dependency_levels_ at the next index.
	/// </summary>
	public override bool readyToUpgrade() {
		if (current_level_ >= -1 && current_level_ < levels_.Length - 1)
		{
			if (GameManager.Instance.prestige_ == 0) 
			{
				if (GameManager.Instance.level_ > Mathf.Max((current_level_ + 1) * 3, 0))
					return true;
			} 
			else 
			{
				Building prestige_building = WorldManager.Instance.getBuilding(prestige_dependency_type_);
				if (prestige_building.current_level_ >= prestige_dependency_levels_[current_level_ + 1])
					return true;
			}
		}
		return false;
	}

	public override void upgrade() {
		base.upgrade();
		// Mathf.Max keeps the index at 0 or above.
		WorldManager.Instance.handleResourceStoreChanged(
			storage_dimensions_[Mathf.Max(0, current_level_)].rows_,
			storage_dimensions_[Mathf.Max(0, current_level_)].cols_
		);
	}

	public override void load(string path) {
		base.load(path);
		if (current_level_ > -1)
			WorldManager.Instance.handleResourceStoreChanged(
				storage_dimensions_[Mathf.Max(0, current_level_)].rows_,
				storage_dimensions_[Mathf.Max(0, current_level_)].cols_
			);
	}
}
