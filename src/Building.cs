/*
 * Tracks a building's level as an index into levels_, where -1 means unbuilt, and collects
 * resources toward the next level. It shows that progress on the pivot_ progress bars and hides
 * the bars at night through the day-change event. It plays an upgrade animation that swaps in the
 * next level's sprites before calling back. It saves and loads the level and the next level's
 * resources with ES2. The animation reads getNextLevel, so it must run before upgrade() advances
 * current_level_. After a load, refreshSpritesOnLoad restores sprites, colors and scales.
 */
using System;
using UnityEngine;
using LFG_50;
using System.Collections;

public class Building : WorldEntity {
	/// <summary>
	/// Rate per second shared by every color, alpha and scale change in the animations; at 0.58, a
	/// change of 1.0 takes about 1.7 seconds.
	/// </summary>
	static public float fadeSpeed = 0.58f;

	public Transform build_pivot_;
	public CostBarsPivot pivot_;

	public BuildingType type_ = BuildingType.Home;
	public Resource.ResourceType related_resource_;
	/// <summary>
	/// The valid range is -1 to levels_.Length-1, and the level being worked toward is always
	/// current_level_+1.
	/// </summary>
	public int current_level_ = -1;
	public BuildingLevel[] levels_;

    /// <summary>
    /// Both renderer properties call GetComponent on every access, so the object must carry a
    /// DayNight_Art_Toggle; the coroutines copy them into locals once.
    /// </summary>
    public SpriteRenderer daySpriteRenderer
    {
        get
        {
            return GetComponent<DayNight_Art_Toggle>().day_sprite;
        }
    }
    public SpriteRenderer nightSpriteRenderer
    {
        get
        {
            return GetComponent<DayNight_Art_Toggle>().night_sprite;
        }
    }
    [NonSerialized]
	public SpriteRenderer building_sprite_;
	/// <summary>
	/// Subscribing here and unsubscribing in OnDestroy ties the handler to the object's lifetime,
	/// so a destroyed building gets no day-change calls.
	/// </summary>
	public void Awake () {
        EventDispatcher.OnDayChangedHandler += dayNightHandler;
	}
	void OnDestroy () {
		EventDispatcher.OnDayChangedHandler -= dayNightHandler;
	}
	public enum BuildingType {
		Home,
		Bricklayer,
		Weaver,
		Blacksmith,
		Sawmill,
        Tower,
	}
	/// <summary>
	/// Returns false at the last level or when the player's level is below the next level's
	/// required_level_; otherwise the next level decides. With 3 levels and current_level_ 2, 2+1
	/// &gt;= 3 gives false.
	/// </summary>
	public virtual bool readyToUpgrade() {
		if (current_level_+1 >= levels_.Length)
			return false;

		BuildingLevel next_level = levels_[current_level_+1];
		if (next_level.required_level_ > GameManager.Instance.level_)
			return false;

		return next_level.isReady();
	}
	public bool exists() {
		return current_level_ >= 0;
	}
	public BuildingLevel getCurrentLevel() {
		if (current_level_ >= 0 && current_level_ < levels_.Length)
			return levels_[current_level_];
		return null;
	}
	/// <summary>
	/// Covers indices -1 to Length-2 and returns null at the last level; with 3 levels,
	/// current_level_ 2 yields null.
	/// </summary>
	public BuildingLevel getNextLevel() {
		if (current_level_ >= - 1 && current_level_ < levels_.Length - 1)
			return levels_[current_level_+1];
		return null;
	}

	/// <summary>
	/// The coroutine is started by name so OnLoadGame can stop it by name; if a game load arrives
	/// mid-animation, the coroutine stops and the callback never runs. The handler is removed
	/// either there or at the end of the coroutine.
	/// </summary>
	public void launchUpgradeAnimation(Action callback) {
        EventDispatcher.OnLoadGameHandler += OnLoadGame;
        StartCoroutine("coroutineImprovedUpgradeAnimation", callback);
	}
    /// <summary>
    /// Unsubscribes itself first, so each launched animation is stopped at most once.
    /// </summary>
    private void OnLoadGame()
    {
        EventDispatcher.OnLoadGameHandler -= OnLoadGame;
        StopCoroutine("coroutineImprovedUpgradeAnimation"); 
    }
    /// <summary>
    /// Fades both renderers to transparent, swaps in the next level's sprites and fades back in.
    /// The night renderer copies the day renderer's color, so only the day alpha is tested, and the
    /// color is reset to white.
    /// </summary>
    IEnumerator coroutineUpgradeAnimation(Action callback)
    {
        SpriteRenderer daySpriteRenderer = this.daySpriteRenderer;
        SpriteRenderer nightSpriteRenderer = this.nightSpriteRenderer;

        while (daySpriteRenderer.material.color.a > 0)
        {
            daySpriteRenderer.material.color = nightSpriteRenderer.material.color = new Color(1, 1, 1, Mathf.Clamp(daySpriteRenderer.material.color.a - fadeSpeed * Time.deltaTime, 0, 1));
            yield return new WaitForEndOfFrame();
        }

        daySpriteRenderer.sprite = this.getNextLevel().daySprite_;
        nightSpriteRenderer.sprite = this.getNextLevel().nightSprite_;

        while (daySpriteRenderer.material.color.a < 1)
        {
            daySpriteRenderer.material.color = nightSpriteRenderer.material.color = new Color(1, 1, 1, Mathf.Clamp(daySpriteRenderer.material.color.a + fadeSpeed * Time.deltaTime, 0, 1));
            yield return new WaitForEndOfFrame();
        }
        EventDispatcher.OnLoadGameHandler -= this.OnLoadGame;
        callback();
    }
    /// <summary>
    /// Runs four phases: darken the RGB to 0.4, shrink to half scale while fading out, swap sprites
    /// and grow back while fading in, then lighten to full. At 60 fps each frame moves a value by
    /// 0.58/60, about 0.0097, so darkening from 1 to 0.4 takes about 62 frames, roughly 1.03 s.
    /// </summary>
    IEnumerator coroutineImprovedUpgradeAnimation(Action callback)
    {
        SpriteRenderer daySpriteRenderer = this.daySpriteRenderer;
        SpriteRenderer nightSpriteRenderer = this.nightSpriteRenderer;
        GameObject pivot = pivot_.gameObject;

        while (daySpriteRenderer.material.color.r > 0.4f)
        {
            float darken_shade = Mathf.Clamp(daySpriteRenderer.material.color.r - fadeSpeed * Time.deltaTime, 0, 1);
            daySpriteRenderer.material.color = nightSpriteRenderer.material.color = new Color(darken_shade, darken_shade, darken_shade, 1);
            yield return new WaitForEndOfFrame();
        }
        // Alpha falls at the same rate as the scale, starting from the full alpha the darken phase
        // wrote. The pivot shrinks along with the sprites.
        while (daySpriteRenderer.transform.localScale.x > 0.5f)
        {
            //sprite/pivot/progressbars scale decrease
            float shrink_scale = Mathf.Clamp(daySpriteRenderer.transform.localScale.x - fadeSpeed * Time.deltaTime, 0, 1);
            daySpriteRenderer.transform.localScale = nightSpriteRenderer.transform.localScale = pivot.transform.localScale = new Vector3(shrink_scale, shrink_scale, 1);
            float fade_alpha = Mathf.Clamp(daySpriteRenderer.material.color.a - fadeSpeed * Time.deltaTime, 0, 1);
            daySpriteRenderer.material.color = nightSpriteRenderer.material.color = new Color(daySpriteRenderer.material.color.r, daySpriteRenderer.material.color.g, daySpriteRenderer.material.color.b, fade_alpha);
            yield return new WaitForEndOfFrame();
        }
        // Only the sprites grow back below. The pivot keeps its shrunk scale until
        // refreshSpritesOnLoad sets it to 1.
        pivot_.tweenOffProgressBars();

        // Requires a next level to exist, since getNextLevel returns null at the last level.
        daySpriteRenderer.sprite = this.getNextLevel().daySprite_;
        nightSpriteRenderer.sprite = this.getNextLevel().nightSprite_;

        while (daySpriteRenderer.transform.localScale.x < 1)
        {
            //sprite scale increase
            float grow_scale = Mathf.Clamp(daySpriteRenderer.transform.localScale.x + fadeSpeed * Time.deltaTime, 0, 1);
            daySpriteRenderer.transform.localScale = nightSpriteRenderer.transform.localScale = new Vector3(grow_scale, grow_scale, 1);
            float appear_alpha = Mathf.Clamp(daySpriteRenderer.material.color.a + fadeSpeed * Time.deltaTime, 0, 1);
            daySpriteRenderer.material.color = nightSpriteRenderer.material.color = new Color(daySpriteRenderer.material.color.r, daySpriteRenderer.material.color.g, daySpriteRenderer.material.color.b, appear_alpha);

            yield return new WaitForEndOfFrame();
        }
        // Writes alpha 1 explicitly, so the building ends fully opaque even if the grow phase
        // stopped short of it.
        while (daySpriteRenderer.material.color.r < 1)
        {
            float lighten_shade = Mathf.Clamp(daySpriteRenderer.material.color.r + fadeSpeed * Time.deltaTime, 0, 1);
            daySpriteRenderer.material.color = nightSpriteRenderer.material.color = new Color(lighten_shade, lighten_shade, lighten_shade, 1);
            yield return new WaitForEndOfFrame();
        }
        EventDispatcher.OnLoadGameHandler -= this.OnLoadGame;
        callback();
    }
	/// <summary>
	/// An increment past the end is undone after logging, which keeps current_level_ inside
	/// levels_. With 3 levels, 2 becomes 3 and then 2 again, and level 2 is marked built_ once
	/// more.
	/// </summary>
	public virtual void upgrade() {
		current_level_++;
		if (current_level_ >= levels_.Length) {
			Debug.Log("Someone is trying to corrupt the savefile");				
			current_level_--;
		}
		var level = getCurrentLevel();
		if (level != null)
			level.built_ = true;
	}
	/// <summary>
	/// Reports the next level's built_ flag, and true when there is no next level.
	/// </summary>
	public bool isBuilt() {
		var level = getNextLevel();
		if (level != null)
			return level.built_;
		return true;
	}
	/// <summary>
	/// Requires a next level. Once it is ready, bars that are already shown are refreshed; while it
	/// is not ready, hidden bars are tweened on. The final check refreshes the bars whenever they
	/// are enabled, including right after they were tweened on.
	/// </summary>
	public void addBlock(Resource.ResourceType resource_type, int amount) {
		var level = getNextLevel();
		level.addBlock(resource_type, amount);

		if (pivot_ != null) {
			if (level.isReady()) {
				if (pivot_.progress_bars_enabled_)
					pivot_.updateProgressBars(getNextLevel());
			} else {
				if (!pivot_.progress_bars_enabled_) 
					pivot_.tweenOnProgressBars(getNextLevel());
			}
			if (pivot_.progress_bars_enabled_)
					pivot_.updateProgressBars(getNextLevel());
		}
	}

    public void showHideProgressBars(bool show)
    {
        if (pivot_ != null)
        {
            pivot_.gameObject.SetActive(show);

        }
    }
    /// <summary>
    /// Hides the bars only for Night; any other value shows them.
    /// </summary>
    protected void dayNightHandler(int dayNight)
    {
        if (dayNight == (int)WorldManager.DayCycleType.Night) 
        {
            showHideProgressBars(false);
        }
        else
            showHideProgressBars(true);
    }


	/// <summary>
	/// Returns the building to unbuilt: clears both sprites, hides the bars and reinitialises every
	/// level's resources.
	/// </summary>
	public void reset() {
		daySpriteRenderer.sprite = null;
        nightSpriteRenderer.sprite = null;
		if (pivot_ != null)
			pivot_.setOffProgressBars();
		for (int i = 0; i < levels_.Length; ++i) {
			levels_[i].initResources();
		}
		current_level_ = -1;
	}
	/// <summary>
	/// Unlike the other methods here, this one does not check pivot_ for null.
	/// </summary>
	public bool ableToBePrioritized() {
		return pivot_.isEnabled();
	}
	/// <summary>
	/// Each tag is path + "?tag=Building_" + related_resource_ plus a suffix, so buildings that
	/// share related_resource_ and path write to the same tags. Resource amounts are written only
	/// while a next level exists.
	/// </summary>
	public virtual void save(string path) {
		ES2.Save<int>(current_level_, path+"?tag="+"Building_"+related_resource_+"_current_level_");
		var next_level = getNextLevel();
		if (next_level != null) {
			foreach (var cost in next_level.current_resources_) {
				ES2.Save<int>(cost.amount_, path+"?tag="+"Building_"+related_resource_+"_resource_"+cost.resource_type_);
			}
		}
	}
	/// <summary>
	/// The saved amount is applied as cost minus saved, so with a cost of 10 and a saved 4 the call
	/// is addBlock(6). Missing tags keep the value initResources set. The bars turn on if any saved
	/// amount differs from its cost.
	/// </summary>
	public virtual void load(string path) {
		current_level_ = ES2.Load<int>(path+"?tag="+"Building_"+related_resource_+"_current_level_");
		var next_level = getNextLevel();
		if (next_level != null) {
			bool enable_progress_bar = false;
			next_level.initResources();
			foreach (var cost in next_level.cost_) {
				var path_save = path+"?tag="+"Building_"+related_resource_+"_resource_"+cost.resource_type_;
				if (ES2.Exists(path_save)) {
					var current_cost = ES2.Load<int>(path_save);
					next_level.addBlock(cost.resource_type_, cost.amount_ - current_cost);

					if (current_cost != cost.amount_)
						enable_progress_bar = true;
				}
			}
			if (pivot_ != null) {
				if (enable_progress_bar) {
					pivot_.setOnProgressBars(next_level);
					pivot_.updateProgressBars(next_level);
				} else {
					pivot_.setOffProgressBars();
				}
			}
		}
		// Runs even at the last level, and resets any darkening or shrinking left by an upgrade
		// animation that a load interrupted.
		refreshSpritesOnLoad();
	}

	/// <summary>
	/// A built building shows its current level's sprites in opaque white at unit scale. An unbuilt
	/// one keeps its sprites but makes both renderers transparent.
	/// </summary>
	public void refreshSpritesOnLoad() {
		if (current_level_ > -1) {
			daySpriteRenderer.sprite = levels_[current_level_].daySprite_;
            nightSpriteRenderer.sprite = levels_[current_level_].nightSprite_;
            daySpriteRenderer.material.color = nightSpriteRenderer.material.color = new Color(1, 1, 1, 1);
            daySpriteRenderer.transform.localScale = nightSpriteRenderer.transform.localScale = new Vector3(1, 1, 1);
			if (pivot_ != null)
				pivot_.gameObject.transform.localScale = new Vector3(1, 1, 1);
		}
		else {
            daySpriteRenderer.material.color = nightSpriteRenderer.material.color = new Color(1, 1, 1, 0);
		}
	}

}
