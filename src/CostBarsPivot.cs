/*
 * Shows one progress bar per cost entry of a BuildingLevel and scales this pivot in or out with
 * iTween. Start builds the shared tween table h_, so it must run before tweenOnProgressBars or
 * tweenOffProgressBars. Both of those rewrite entries of h_ and pass a flag that comes back to
 * onTweenCompleted. The setOn and setOff methods reach the same end scale at once, without a
 * tween.
 */
using UnityEngine;
using System.Collections;

public class CostBarsPivot : MonoBehaviour {

	public ProgressBar[] progress_bars_ = null;
	public bool progress_bars_enabled_ = false;

	/// <summary>
	/// Reused iTween argument table; each tween call overwrites the time, the target entries and
	/// the completion flag.
	/// </summary>
	Hashtable h_ = null;

	void Start(){
		h_ = new Hashtable();
		h_.Add(Constants.kTweenparam_Time, 0.5f);
		h_.Add(Constants.kTweenparam_IsLocal, true);
		h_.Add(Constants.kTweenparam_PosY, -0.0f);
		h_.Add(Constants.kTweenparam_OnComplete_Target, this.gameObject);
		h_.Add(Constants.kTweenparam_OnComplete_Callback, "onTweenCompleted");
		h_.Add(Constants.kTweenparam_OnComplete_params, true);
		h_.Add(Constants.kTweenparam_EaseType, iTween.EaseType.easeOutElastic);
	}

	public void Init(){
	}

	public void updateProgressBars(BuildingLevel level){
		for(int i = 0; i < progress_bars_.Length; i++){
			if(level.cost_ != null && i < level.cost_.Length){
				int steps = progress_bars_[i].steps_;
				// The bar value is steps minus current_resources_[i].amount_, so steps 10 and
				// amount 3 show 7; with no current resources the bar shows 0.
				int current_amount = (level.current_resources_.Length > 0) ? steps - level.current_resources_ [i].amount_ : 0;

				// Magenta stays when there are no current resources or the type is not one of the
				// four listed.
				Color c = Color.magenta;
				if (level.current_resources_.Length > 0) {
					switch (level.current_resources_[i].resource_type_) {
					case Resource.ResourceType.Wood:
						c = Constants.kBlock_Wood_Color;
						break;
					case Resource.ResourceType.Clay:
						c = Constants.kBlock_Clay_Color;
						break;
					case Resource.ResourceType.Cloth:
						c = Constants.kBlock_Cloth_Color;
						break;
					case Resource.ResourceType.Stone:
						c = Constants.kBlock_Stone_Color;
						break;
					default:
						break;
					}
				}

				progress_bars_[i].setCurrentValue(current_amount, c);
				progress_bars_[i].gameObject.SetActive(true);
			}
		}
	}

	public void tweenOffProgressBars(){
		progress_bars_enabled_ = false;

		// Time 0 makes the shrink to 0.5 immediate, and the false flag makes onTweenCompleted hide
		// and reset every bar.
		h_[Constants.kTweenparam_Time] = 0.0f;
		h_[Constants.kTweenparam_PosX] = 0.5f;
		h_[Constants.kTweenparam_PosY] = 0.5f;
		h_[Constants.kTweenparam_OnComplete_params] = false;

		iTween.ScaleTo(this.gameObject, h_);
	}

	public void tweenOnProgressBars(BuildingLevel level){
		initProgressBars(level);

		progress_bars_enabled_ = true;

		h_[Constants.kTweenparam_Time] = 0.5f;
		h_[Constants.kTweenparam_PosY] = 1.0f;
		h_[Constants.kTweenparam_PosX] = 1.0f;
		h_[Constants.kTweenparam_OnComplete_params] = true;

		iTween.ScaleTo(this.gameObject, h_);
	}

	/// <summary>
	/// Bars past the end of the cost array, or all bars when cost_ is null, are hidden; the rest
	/// take the cost amount as their step count and start empty.
	/// </summary>
	void initProgressBars(BuildingLevel level){
		for(int i = 0; i < progress_bars_.Length; i++){
			if(level.cost_ != null && i < level.cost_.Length){
				progress_bars_[i].gameObject.SetActive(true);

				int amount_required = level.cost_[i].amount_;

				progress_bars_[i].steps_ = amount_required;
				progress_bars_[i].setCurrentValue(0, Color.magenta);
			}
			else{
				progress_bars_[i].gameObject.SetActive(false);
			}
		}
	}

	void onTweenCompleted(bool tween_on){
		if(tween_on == false){
			for(int i = 0; i < progress_bars_.Length; i++){
				progress_bars_[i].gameObject.SetActive(false);
				progress_bars_[i].reset();
			}
		}
	}

	public void setOnProgressBars(BuildingLevel level){
		progress_bars_enabled_ = true;

		initProgressBars(level);

		Vector3 pos = transform.localPosition;
		pos.y = -0.0f;
		transform.localPosition = pos;

		Vector3 scale = transform.localScale;
		scale.x = 1.0f;
		scale.y = 1.0f;
		transform.localScale = scale;

	}

	public void setOffProgressBars(){
		progress_bars_enabled_ = false;

		Vector3 pos = transform.localPosition;
		pos.y = -0.0f;
		transform.localPosition = pos;

		Vector3 scale = transform.localScale;
		scale.x = 0.5f;
		scale.y = 0.5f;
		transform.localScale = scale;

		for(int i = 0; i < progress_bars_.Length; i++){
			progress_bars_[i].gameObject.SetActive(false);
			progress_bars_[i].reset();
		}
	}

	public bool isEnabled(){
		return progress_bars_enabled_;
	}
}
