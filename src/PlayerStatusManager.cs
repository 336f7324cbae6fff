/*
 * Runs the in-game HUD: experience, three health bars with a maximum-health outline, sword and
 * shield durability, the gem orb, the selection star and a fading day label. It subscribes to game
 * events in Awake and then deactivates itself. Value handlers store a target and start an
 * animating coroutine only when the object is active and the player is alive. Each coroutine moves
 * its current value toward the target once per physics step. Load, new game and continue events
 * snap every bar to the stored values without animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class PlayerStatusManager : MonoBehaviour
{

    public Image ExpBarImage;
    [HideInInspector]
    public float currentExp;
    /// <summary>
    /// The coroutine reads this on every step, so a new value that arrives while it runs is picked
    /// up without a restart.
    /// </summary>
    [HideInInspector]
    public float targetExp;
    private bool coroutineExpIsRunning = false;
    public float expUpdateSpeed = 1f;
    /// <summary>
    /// Offset added to currentExp on each step; it grows every step and is cleared when the bar
    /// snaps to its target or the coroutine ends.
    /// </summary>
    private float expUpdatePerFrame = 0;

    public HealthBarController HealthBar0;
    public HealthBarController HealthBar1;
    public HealthBarController HealthBar2;
    public HealthBarController HealthBar3;
    [HideInInspector]
    public int currentHealth;
    [HideInInspector]
    public int targetHealth;
    private bool coroutineHealthIsRunning = false;
    public float healthUpdateSpeed = 1f;
    private float healthUpdatePerFrame = 0;

    public DurabilityController SwordDurability;
    public DurabilityController ShieldDurability;
    [HideInInspector]
    public float currentSword;
    [HideInInspector]
    public float currentShield;
    [HideInInspector]
    public float targetSword;
    [HideInInspector]
    public float targetShield;
    private bool coroutineSwordShieldIsRunning = false;
    public float swordShieldUpdateSpeed = 1f;
    private float swordUpdatePerFrame = 0;
    private float shieldUpdatePerFrame = 0;

    public GameObject[] OrbImage;
    public GameObject SelectionStar;
    /// <summary>
    /// Saved when night hides the star and restored at day. It starts false, so a day event before
    /// any night leaves the star hidden.
    /// </summary>
    private bool previousStarState;

    public Text dayLabel;
    /// <summary>
    /// Alpha change per second for the day label; at 1, each fade takes about a second.
    /// </summary>
    private float fadeSpeed = 1f;

    void Awake()
    {
        RegisterEvents();
        // Deactivated right after subscribing, so the handlers stay registered while the HUD is
        // hidden; ShowDayLabel reactivates it.
        gameObject.SetActive(false);
    }

    void Start()
    {
    }

    void OnDisable()
    {
        // Hiding the HUD stops the bar coroutines before their ends, which would clear these.
        coroutineExpIsRunning = coroutineHealthIsRunning = coroutineSwordShieldIsRunning = false;
        expUpdatePerFrame = healthUpdatePerFrame = swordUpdatePerFrame = shieldUpdatePerFrame = 0;
    }

    void RegisterEvents()
    {
        // Avoid multiple event subscription (in case of clicking continue when game is already active)
        EventDispatcher.OnExpUpdatedHandler -= OnExpChangedHandler;
        EventDispatcher.OnLifeUpdatedHandler -= OnHealthChangedHandler;
        EventDispatcher.OnSwordUpdatedHandler -= OnSwordChangedHandler;
        EventDispatcher.OnShieldUpdatedHandler -= OnShieldChangedHandler;
        EventDispatcher.OnLoadGameHandler -= UpdateInterfaceOnPlayingLevel;
        EventDispatcher.OnNewGamePlusHandler -= UpdateInterfaceOnPlayingLevel;
        EventDispatcher.OnStartNewGameHandler -= UpdateInterfaceOnPlayingLevel;
        EventDispatcher.OnContinueGameHandler -= UpdateInterfaceOnPlayingLevel;
        EventDispatcher.OnBuildingUpdatedHandler -= UpdateSwordAndShield;
        EventDispatcher.OnDayChangedHandler -= UpdateDayNightItems;
        EventDispatcher.OnGemUpdatedHandler -= UpdateFloatingGem;

        EventDispatcher.OnExpUpdatedHandler += OnExpChangedHandler;
        EventDispatcher.OnLifeUpdatedHandler += OnHealthChangedHandler;
        EventDispatcher.OnSwordUpdatedHandler += OnSwordChangedHandler;
        EventDispatcher.OnShieldUpdatedHandler += OnShieldChangedHandler;
        EventDispatcher.OnLoadGameHandler += UpdateInterfaceOnPlayingLevel;
        EventDispatcher.OnNewGamePlusHandler += UpdateInterfaceOnPlayingLevel;
        EventDispatcher.OnStartNewGameHandler += UpdateInterfaceOnPlayingLevel;
        EventDispatcher.OnContinueGameHandler += UpdateInterfaceOnPlayingLevel;
        EventDispatcher.OnBuildingUpdatedHandler += UpdateSwordAndShield;
        EventDispatcher.OnDayChangedHandler += UpdateDayNightItems;
        EventDispatcher.OnGemUpdatedHandler += UpdateFloatingGem;
    }

    private void UpdateInterfaceOnLevelChange()
    {
        // The durability bars stay hidden until a night event shows them.
        ShieldDurability.gameObject.SetActive(false);
        SwordDurability.gameObject.SetActive(false);

        // Setting the current value and calling the bar update shows the stored value at once,
        // with no animation. Target values are left as they were.
        currentExp = GameManager.Instance.xp_;
        UpdateExpBar(GameManager.Instance.xp_);

        currentHealth = GameManager.Instance.health_;
        UpdateHealthBar(GameManager.Instance.health_);

        currentSword = WorldManager.Instance.dude_.current_sword_;
        UpdateSwordBar(WorldManager.Instance.dude_.current_sword_);

        currentShield = WorldManager.Instance.dude_.current_sword_;
        UpdateShieldBar(WorldManager.Instance.dude_.current_shield_);

        UpdateSwordType();
        UpdateShieldType();

        UpdateFloatingGem();
    }

    private void UpdateInterfaceOnPlayingLevel()
    {
        // DisplayDayLabel only schedules the label, so the bars are snapped before the fade
        // starts.
        DisplayDayLabel();
        UpdateInterfaceOnLevelChange();
    }

    #region EXP Behaviour
    private void OnExpChangedHandler(int newExp)
    {
        targetExp = newExp;
        // A coroutine can't run on an inactive object, hence the isActiveAndEnabled check. While
        // one runs, only the target changes.
        if (!coroutineExpIsRunning && isActiveAndEnabled && WorldManager.Instance.dude_.isAlive())
        {
            StartCoroutine(UpdateExpBarCorroutine());
        }
    }

    IEnumerator UpdateExpBarCorroutine()
    {
        coroutineExpIsRunning = true;

        // Each step adds diff × speed × deltaTime to the offset, then UpdateExpBar sets currentExp
        // to current plus offset. The bar speeds up until it would pass the target, then snaps
        // there. From 0 toward 100, with speed 1 and a 0.02 s step: offset 2 gives 2, then offset
        // 3.96 gives 5.96. Physics steps stop at timeScale 0, so the bar freezes while paused.
        while (targetExp != currentExp)
        {
            float expDiff = targetExp - currentExp;
            expUpdatePerFrame += expDiff * expUpdateSpeed * Time.deltaTime;


            if (expDiff > 0)
            {
                if (currentExp + expUpdatePerFrame > targetExp)
                {
                    expUpdatePerFrame = 0;
                    currentExp = targetExp;
                }
            }
            else
            {
                if (currentExp + expUpdatePerFrame < targetExp)
                {
                    expUpdatePerFrame = 0;
                    currentExp = targetExp;
                }
            }

            UpdateExpBar(currentExp + expUpdatePerFrame);
            yield return new WaitForFixedUpdate();
        }

        expUpdatePerFrame = 0;
        coroutineExpIsRunning = false;
    }

    private void UpdateExpBar(float newExp)
    {
        currentExp = newExp;

        // The power is cut to an int before multiplying, so a power of 5.2 counts as 5. Reaching
        // the cap empties the bar instead of filling it.
        float levelCap = Constants.kLevelProgression_Base * (int)Mathf.Pow(GameManager.Instance.level_, Constants.kLevelprogression_Exponent);
        if (newExp >= levelCap)
        {
            ExpBarImage.fillAmount = 0;
        }
        else
        {
            ExpBarImage.fillAmount = newExp / levelCap;
        }
    }
    #endregion

    #region Health Behaviour
    private void UpdateHealthBarOutline()
    {
        float currentMaxHP = GameManager.Instance.maxHealth(GameManager.Instance.level_);
        // Each heart is 10 HP, capped at HealthBar0's heart count, and the outline fills in
        // eighths. A maximum of 55 gives 5 slots and 5 / 8 = 0.625.
        int maxHealthSlots = (int)Mathf.Min(Mathf.Floor(currentMaxHP / 10), HealthBar0.hearths.Length);
        HealthBar0.fillAmount = (maxHealthSlots) / 8f;
    }

    private void OnHealthChangedHandler(int newHealth)
    {
        // it should not update the bar if the game is closed
        targetHealth = newHealth;
        if (isActiveAndEnabled && WorldManager.Instance.dude_.isAlive())
        {
            if (!coroutineHealthIsRunning)
            {
                // Started and stopped by name because StopCoroutine with a string only stops
                // coroutines started with that string. A restart keeps healthUpdatePerFrame, so
                // the offset carries into the new run.
                StartCoroutine("UpdateHealthBarCorroutine");
            }
            else
            {
                StopCoroutine("UpdateHealthBarCorroutine");
                StartCoroutine("UpdateHealthBarCorroutine");
            }
        }
    }

    IEnumerator UpdateHealthBarCorroutine()
    {
        coroutineHealthIsRunning = true;

        while (targetHealth != currentHealth)
        {
            int healthDiff = targetHealth - currentHealth;
            // Works like the exp bar, but health is an int. The offset is rounded before use, so a
            // small offset can leave the shown value unchanged for a few steps.
            healthUpdatePerFrame += healthDiff * healthUpdateSpeed * Time.deltaTime;

            if (healthDiff > 0)
            {
                if (currentHealth + (int)Math.Round(healthUpdatePerFrame) > targetHealth)
                {
                    healthUpdatePerFrame = 0;
                    currentHealth = targetHealth;
                }
            }
            else
            {
                if (currentHealth + (int)Math.Round(healthUpdatePerFrame) < targetHealth)
                {
                    healthUpdatePerFrame = 0;
                    currentHealth = targetHealth;
                }

            }

            UpdateHealthBar(currentHealth + (int)Math.Round(healthUpdatePerFrame));
            yield return new WaitForFixedUpdate();
        }

        healthUpdatePerFrame = 0;
        coroutineHealthIsRunning = false;
    }

    private void UpdateHealthBar(int newHealth)
    {
        currentHealth = newHealth;

        // Each heart counts for 10 HP, so a bar of 8 hearts spans 80. Health 170 over three such
        // bars fills the first two and gives bar3 (170 - 160) / 80 = 0.125.
        float bar1Length = HealthBar1.hearths.Length * 10;
        float bar2Length = HealthBar2.hearths.Length * 10;
        float bar3Length = HealthBar3.hearths.Length * 10;

        UpdateHealthBarOutline();
        if (newHealth >= 0 && newHealth < bar1Length)
        {
            HealthBar1.fillAmount = newHealth / bar1Length;
            HealthBar2.fillAmount = 0;
            HealthBar3.fillAmount = 0;
        }
        else if (newHealth < bar1Length + bar2Length)
        {
            HealthBar1.fillAmount = 1;
            HealthBar2.fillAmount = (newHealth - bar1Length) / bar2Length;
            HealthBar3.fillAmount = 0;
        }
        else
        {
            HealthBar1.fillAmount = 1;
            HealthBar2.fillAmount = 1;
            HealthBar3.fillAmount = (newHealth - (bar1Length + bar2Length)) / bar3Length;
        }

    }
    #endregion

    #region Sword and Shield Behaviour
    private void OnSwordChangedHandler(int newSword)
    {
        //it should not update the bar if the game is closed
        targetSword = newSword;
        // Sword and shield share one coroutine; whichever handler starts it, the loop reads both
        // targets on each step.
        if(!coroutineSwordShieldIsRunning && isActiveAndEnabled && WorldManager.Instance.dude_.isAlive())
        {
            StartCoroutine(UpdateSwordShieldBarCorroutine());
        }
    }

    private void OnShieldChangedHandler(int newShield)
    {
        //it should not update the bar if the game is closed
        targetShield = newShield;
        if (!coroutineSwordShieldIsRunning && isActiveAndEnabled && WorldManager.Instance.dude_.isAlive())
        {
            StartCoroutine(UpdateSwordShieldBarCorroutine());
        }
    }

    IEnumerator UpdateSwordShieldBarCorroutine()
    {
        coroutineSwordShieldIsRunning = true;

        // Runs until both values reach their targets. A value already at its target is skipped, so
        // its bar is not rewritten.
        while (targetSword != currentSword || targetShield != currentShield)
        {
            float swordDiff = targetSword - currentSword;
            if(swordDiff != 0)
            {
                swordUpdatePerFrame += swordDiff * swordShieldUpdateSpeed * Time.deltaTime;

                if (swordDiff > 0)
                {
                    if (currentSword + swordUpdatePerFrame > targetSword)
                    {
                        swordUpdatePerFrame = 0;
                        currentSword = targetSword;
                    }
                }
                else
                {
                    if (currentSword + swordUpdatePerFrame < targetSword)
                    {
                        swordUpdatePerFrame = 0;
                        currentSword = targetSword;
                    }
                }
                UpdateSwordBar(currentSword + swordUpdatePerFrame);
            }
            

            float shieldDiff = targetShield - currentShield;
            if(shieldDiff != 0)
            {
                shieldUpdatePerFrame += shieldDiff * swordShieldUpdateSpeed * Time.deltaTime;

                if (shieldDiff > 0)
                {
                    if (currentShield + shieldUpdatePerFrame > targetShield)
                    {
                        shieldUpdatePerFrame = 0;
                        currentShield = targetShield;
                    }
                }
                else
                {
                    if (currentShield + shieldUpdatePerFrame < targetShield)
                    {
                        shieldUpdatePerFrame = 0;
                        currentShield = targetShield;
                    }
                }
                UpdateShieldBar(currentShield + shieldUpdatePerFrame);
            }

            yield return new WaitForFixedUpdate();
        }

        swordUpdatePerFrame = 0;
        shieldUpdatePerFrame = 0;
        coroutineSwordShieldIsRunning = false;
    }

    private void UpdateSwordBar(float remainingDurability)
    {
        currentSword = remainingDurability;
        // Fill is the remaining durability as a share of GameManager's maximum.
        SwordDurability.fillAmount = remainingDurability / GameManager.Instance.maxSword();
    }

    private void UpdateShieldBar(float remainingDurability)
    {
        currentShield = remainingDurability;
        ShieldDurability.fillAmount = remainingDurability / GameManager.Instance.maxShield();
    }

    private void UpdateSwordType()
    {
        var building = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Stone);
        int level = building.current_level_;

        // Sword tier follows the Stone building's level: 0–1 gives tier 0, 2–4 gives tier 1, and 5
        // or more gives tier 2. The bar is then set at once from the player's current sword.
        if (level < 2)
        {
            SwordDurability.itemLevel = 0;
        }
        else if (level < 5)
        {
            SwordDurability.itemLevel = 1;
        }
        else
        {
            SwordDurability.itemLevel = 2;
        }
        UpdateSwordBar(WorldManager.Instance.dude_.current_sword_);
    }

    private void UpdateShieldType()
    {
        var building = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Wood);
        int level = building.current_level_;

        // Same thresholds as UpdateSwordType, using the Wood building's level.
        if (level < 2)
        {
            ShieldDurability.itemLevel = 0;
        }
        else if (level < 5)
        {
            ShieldDurability.itemLevel = 1;
        }
        else
        {
            ShieldDurability.itemLevel = 2;
        }
        UpdateShieldBar(WorldManager.Instance.dude_.current_shield_);
    }

    void UpdateSwordAndShield(Building building)
    {
        // Matched by reference against the Wood and Stone buildings; other buildings change
        // nothing.
        if(building == WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Wood))
        {
            UpdateShieldType();			
		}
        else if( building == WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Stone))
        {
            UpdateSwordType();
		}	
	}
    #endregion

    private void UpdateDayNightItems(int dayNight)
    {
        // Only night shows the durability bars and hides the star; any other value counts as day
        // and replays the day label.
        if (dayNight == (int)WorldManager.DayCycleType.Night)
        {
            ShieldDurability.gameObject.SetActive(true);
            SwordDurability.gameObject.SetActive(true);

            // Hide star while at night
            previousStarState = SelectionStar.activeInHierarchy;
            SelectionStar.SetActive(false);

        }
        else
        {
            ShieldDurability.gameObject.SetActive(false);
            SwordDurability.gameObject.SetActive(false);

            SelectionStar.SetActive(previousStarState);

            DisplayDayLabel();
        }
    }

    private void DisplayDayLabel()
    {
        dayLabel.gameObject.SetActive(false);
        // Invoke waits 0.5 s of scaled time, so the label waits longer while time is stopped.
        Invoke("ShowDayLabel", 0.5f);
    }

    private void ShowDayLabel()
    {
        dayLabel.text = "Day " + GameManager.Instance.day_number_;
        // Activates the whole HUD object, not only the label, so the fade coroutine can run.
        gameObject.SetActive(true);
        StartCoroutine("coroutineFadeInOutLabel");
    }

    IEnumerator coroutineFadeInOutLabel()
    {
        dayLabel.color = new Color(1, 1, 1, 0);
        dayLabel.gameObject.SetActive(true);

        // Fades in, holds for 1.5 s, fades out, then hides the label; at fadeSpeed 1 that takes
        // about 3.5 s. Clamping keeps alpha within 0–1, so both loops end.
        while (dayLabel.color.a < 1.0f)
        {
            dayLabel.color = new Color(1, 1, 1, Mathf.Clamp(dayLabel.color.a + (fadeSpeed * Time.deltaTime), 0, 1));
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1.5f);

        while (dayLabel.color.a > 0f)
        {
            dayLabel.color = new Color(1, 1, 1, Mathf.Clamp(dayLabel.color.a - (fadeSpeed * Time.deltaTime), 0, 1));
            yield return new WaitForEndOfFrame();
        }
        dayLabel.gameObject.SetActive(false);

    }

    private void UpdateFloatingGem()
    {
        var currentGem = GameManager.Instance.inventory_.gems_;
        // Orbs are numbered from 1. Two gems show only OrbImage[1], and 0 gems or more than the
        // array holds hide all of them.
        for (int i = 1; i <= OrbImage.Length; i++)
        {
            if (currentGem == i)
            {
                OrbImage[i - 1].SetActive(true);
            }
            else
            {
                OrbImage[i - 1].SetActive(false);
            }
        }
    }

    private void SetGemToTowerPos()
    {

    }
}
