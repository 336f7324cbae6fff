/*
 * Teleports an entity in three animation-driven steps. initAction hides it, plays the
 * dematerialize sound and enters Teleport. onMaterializeOut moves it to the other half of the
 * arena. onMaterializeIn reveals it, plays the materialize sound and makes it idle.
 */
using UnityEngine;
using LFG_50;
using System.Collections;


//Lich it's the only one that uses this action
public class AI_Teleport : AI_Action
{
    Hashtable h_ ;
    public AI_Teleport() { }

    public void initAction(WorldEntity target){
        startAction(target);
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_lich_desmaterialize);
        entity_.hidden_ = true;
        entity_.changeState(WorldEntity.EntityState.Teleport);
	}

    public void onMaterializeOut(){
        float all_space_ = Mathf.Abs(WorldManager.Instance.right_side_.position.x - WorldManager.Instance.left_side_.position.x);
        Vector3 new_position_ = this.transform.position;
        // Left of the midpoint it lands one full collider width inside the right wall, otherwise
        // one width inside the left wall. E.g. with walls at 0 and 10, x 3 moves to 10 minus the
        // width.
        if (this.transform.position.x < WorldManager.Instance.left_side_.position.x + all_space_ / 2){
            new_position_.x = WorldManager.Instance.right_side_.position.x - this.GetComponent<Collider2D>().bounds.size.x;
        } else {
            new_position_.x = WorldManager.Instance.left_side_.position.x + this.GetComponent<Collider2D>().bounds.size.x;
        }
        this.transform.position = new_position_;
    }

    public void onMaterializeIn(){
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_lich_materialize);
        entity_.hidden_ = false;
        entity_.makeIdle();
    }
} 
