/*
 * A building that is ready to upgrade only while unbuilt, once enough gems are held.
 */
using UnityEngine;

public class Tower : Building
{
	public override bool readyToUpgrade() {
		return current_level_ < 0 && enoughGems();
	}

	bool enoughGems() {
		return GameManager.Instance.inventory_.gems_ >= Constants.kTower_RequiredGems_Number;
	}
}
