/*
 * Fades this object to full opacity over half of kTile_FadeInOut_Duration (0.4 s), then removes
 * the component so the object keeps the final alpha.
 */
using System.Collections;
using UnityEngine;

public class TileFadeIn : MonoBehaviour
{
	private Hashtable h_;
	private Item item_;

	public void start(Item item)
	{
		item_ = item;

		h_ = new Hashtable();

		h_.Add(Constants.kTweenparam_Alpha, 1f);
		h_.Add(Constants.kTweenparam_Time, Constants.kTile_FadeInOut_Duration/2f);

		h_.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
		h_.Add(Constants.kTweenparam_OnComplete_Callback, "onFadeIn");

		iTween.FadeTo(gameObject, h_);
	}

	private void onFadeIn()
	{
		DestroyImmediate(this);
	}
}
