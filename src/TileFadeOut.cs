/*
 * Fades this object to alpha 0 over 0.4 s, half of kTile_FadeInOut_Duration, then removes the
 * component, leaving the object transparent.
 */
using System.Collections;
using UnityEngine;


public class TileFadeOut : MonoBehaviour
{
	private Hashtable h_;
	private Item item_;
	
	public void start(Item item)
	{
		item_ = item;

		h_ = new Hashtable();
		
		h_.Add(Constants.kTweenparam_Alpha, 0f);
		h_.Add(Constants.kTweenparam_Time, Constants.kTile_FadeInOut_Duration/2f);
		
		h_.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
		h_.Add(Constants.kTweenparam_OnComplete_Callback, "onFadeOut");
		
		iTween.FadeTo(gameObject, h_);
	}
	
	private void onFadeOut()
	{
		DestroyImmediate(this);
	}
}
