using UnityEngine;
using LFG_50;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AI_LichSpell : AI_Action 
{
	public void initAction(WorldEntity target)
	{
		base.startAction(target);
		
		entity_.changeState(WorldEntity.EntityState.Spell);
	}
	
	
	public void onSpellLastFrame ()
	{		
		AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_lich_spell);
		
		int col = Random.Range(0, PuzzleManager.Instance.grid_columns_);
		int row = Random.Range(0, PuzzleManager.Instance.grid_rows_);
		Item item = PuzzleManager.Instance.getTileItem(col,row);
		item.setEffect(Item.Effect.Explode);

		entity_.makeIdle();
	}
}
