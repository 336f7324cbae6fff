/*
 * Fades the tile to alpha 0 in 0.4 s, calls update_item(false) while it is invisible, fades it
 * back to 1 in another 0.4 s, then removes the component. The whole run takes
 * kTile_FadeInOut_Duration.
 */
using System.Collections;
using UnityEngine;

public class TileFadeInOut : MonoBehaviour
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
		item_.update_item(false);

		// The same table is reused; only the target alpha and the completion name change for the
		// second half.
		h_[Constants.kTweenparam_Alpha] = 1f;
		h_[Constants.kTweenparam_OnComplete_Callback] = "onFadeIn";
		
		iTween.FadeTo(gameObject, h_);
	}

	private void onFadeIn()
	{
		DestroyImmediate(this);
	}
}
