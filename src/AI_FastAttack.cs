using UnityEngine;
using LFG_50;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AI_FastAttack : AI_Action 
{
	public void initAction(WorldEntity target)
	{
		base.startAction(target);
		
		entity_.changeState(WorldEntity.EntityState.Attacking);
		
		target_.takeDamage(entity_.getDamage(), entity_);
		if(entity_.hasSword())
		{
			if(entity_.isDude())
			{
				if(target_.isAlive())
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_hit);
				else
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_kill);
			}
			else
			{
				if(target_.isAlive())
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_hit);
				else
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_hit);
				
			}
		}
		else
		{
			if(entity_.isDude())
			{
				if(target_.isAlive())
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_player_blunt_hit);
				else
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_player_blunt_kill);
			}
			else
			{
				if(target_.isAlive())
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_blunt_hit);
				else
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_blunt_kill);
			}
		}
	}
	
	
	
	
	public void onAttackLastFrame ()
	{		
		if(entity_.hasSword())
		{
			if(entity_.isDude())
			{
				if(entity_.isAlive())
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_hit);
				else
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_kill);
			}
			else
			{
				if(entity_.isAlive())
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_hit);
				else
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_slash_hit);
				
			}
		}
		else
		{
			if(entity_.isDude())
			{
				if(entity_.isAlive())
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_player_blunt_hit);
				else
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_player_blunt_kill);
			}
			else
			{
				if(entity_.isAlive())
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_blunt_hit);
				else
				AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_enemy_blunt_kill);
			}
		}
		entity_.makeIdle();
	}
	
}
