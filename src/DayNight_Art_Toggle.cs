/*
 * Cross-fades a day sprite and a night sprite whenever EventDispatcher reports a day-cycle change.
 * Awake subscribes to the day-change event and to four game-start events, and OnDestroy removes
 * exactly those subscriptions. Start builds one shared tween table. Each transition writes its own
 * callback names into that table, activates the incoming sprite, locks input through
 * SpellsAndScrip and tweens the outgoing sprite's alpha from 1 to 0 over 0.5 seconds. The
 * completion callback swaps the two sorting orders, restores the faded sprite's alpha, hides it
 * and unlocks input.
 */
using System.Collections;
using UnityEngine;

public class DayNight_Art_Toggle : MonoBehaviour {

	public SpriteRenderer day_sprite;
	public SpriteRenderer night_sprite;

	/// <summary>
	/// Shared by both transitions; only the two callback entries change between them, and both are
	/// written again before every ValueTo.
	/// </summary>
	private Hashtable h;

	private void Awake()
	{
		// The dispatcher's handlers are static, so without the matching removals in OnDestroy they
		// would keep calling into this component after it is destroyed.
		EventDispatcher.OnDayChangedHandler += onDayChanged;
		EventDispatcher.OnLoadGameHandler += onLoadGame;
		EventDispatcher.OnStartNewGameHandler += onLoadGame;
		EventDispatcher.OnContinueGameHandler += onLoadGame;
		EventDispatcher.OnNewGamePlusHandler += onLoadGame;
	}

	/// <summary>
	/// Shared by load, new game, continue and new-game-plus; it only re-enables the day sprite and
	/// leaves the night sprite as it is.
	/// </summary>
	void onLoadGame ()
	{
		day_sprite.gameObject.SetActive(true);
	}

	private void Start()
	{
		day_sprite.gameObject.SetActive(true);
		night_sprite.gameObject.SetActive(false);

		h = new Hashtable();
		h.Add(Constants.kTweenparam_From, 1f);
		h.Add(Constants.kTweenparam_To, 0f);
		h.Add(Constants.kTweenparam_Time, 0.5f);
		h.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
		h.Add(Constants.kTweenparam_OnComplete_Callback, "");
		h.Add(Constants.kTweenparam_OnUpdate_Target, gameObject);
		h.Add(Constants.kTweenparam_OnUpdate_Callback, "");
	}

	void OnDestroy()
	{
		EventDispatcher.OnDayChangedHandler -= onDayChanged;
		EventDispatcher.OnLoadGameHandler -= onLoadGame;
		EventDispatcher.OnStartNewGameHandler -= onLoadGame;
		EventDispatcher.OnContinueGameHandler -= onLoadGame;
		EventDispatcher.OnNewGamePlusHandler -= onLoadGame;
	}

	private void onDayChanged(int day_state)
	{
		// Only the Day value leads to day art; any other int, including unknown ones, takes the
		// night path.
		if (day_state == (int)WorldManager.DayCycleType.Day)
		{
			changeToDay();
		}
		else
		{
			changeToNight();
		}
	}

	private void changeToDay()
	{
		SpellsAndScrip.Instance.lockInput();
		day_sprite.gameObject.SetActive(true);
		
		h[Constants.kTweenparam_OnComplete_Callback] = "onChangedToDay";
		h[Constants.kTweenparam_OnUpdate_Callback] = "updateNightSprite";

		// The tween runs on the night sprite's object, but onupdate and oncomplete target this
		// object, so updateNightSprite receives each value from 1 down to 0 and onChangedToDay
		// runs when it ends.
		iTween.ValueTo (night_sprite.gameObject, h);
	}

	public void updateDaySprite(float value)
	{
		Color temp_color = day_sprite.color;
		temp_color.a = value;
		day_sprite.color = temp_color;
	}
	
	private void onChangedToDay()
	{		
		// The sprites trade sorting orders, so their layers flip for the next fade, which in turn
		// fades this sprite out over the other one.
		int s = day_sprite.sortingOrder;
		day_sprite.sortingOrder = night_sprite.sortingOrder;
		night_sprite.sortingOrder = s;
		
		Color nightColor = night_sprite.color;
		nightColor.a = 1;
		night_sprite.color = new Color(nightColor.r, nightColor.g, nightColor.b, 255);
		night_sprite.gameObject.SetActive(false);
		
		SpellsAndScrip.Instance.unlockInput();
	}

	private void changeToNight()
	{
		SpellsAndScrip.Instance.lockInput();
		night_sprite.gameObject.SetActive(true);
		
		h[Constants.kTweenparam_OnComplete_Callback] = "onChangedToNight";
		h[Constants.kTweenparam_OnUpdate_Callback] = "updateDaySprite";
		
		iTween.ValueTo (day_sprite.gameObject, h);
	}
	
	public void updateNightSprite(float value)
	{
		Color temp_color = night_sprite.color;
		temp_color.a = value;
		night_sprite.color = temp_color;
	}

	/// <summary>
	/// Mirror of onChangedToDay: it runs after day_sprite has faded to alpha 0, trades layers,
	/// restores day_sprite's alpha, hides it and releases the input lock taken in changeToNight.
	/// </summary>
	private void onChangedToNight()
	{		
		int s = night_sprite.sortingOrder;
		night_sprite.sortingOrder = day_sprite.sortingOrder;
		day_sprite.sortingOrder = s;
		
		Color dayColor = day_sprite.color;
		dayColor.a= 1;
		day_sprite.color = new Color(dayColor.r, dayColor.g, dayColor.b, 255);
		day_sprite.gameObject.SetActive(false);
		
		SpellsAndScrip.Instance.unlockInput();
	}
}
