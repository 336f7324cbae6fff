using UnityEngine;

/// <summary>
/// Tuning values and string keys; the tween keys must match iTween's parameter names exactly.
/// </summary>
public class Constants
{	
		//DEBUG
		public const bool kDebugMode = false;
		/// <summary>
		/// All debug multipliers are 1 so they leave values unchanged.
		/// </summary>
		public const int kDebug_Multiplier = 1;
		public const float kDebug_ActorSpeed_Mulplier = 1.5f;
		public const int kDebug_AdvanceTime_Multiplier_Day = 1; //increase the speed when animation are locked of the clock to pass time in day hours
		public const int kDebug_AdvanceTime_Multiplier_Night = 1; //increase the speed when animation are locked of the clock to pass time in night hours
		public const int kDebug_LootDrop_Multiplier = 1; //increase the chance to find item
		public const int kDebug_GemDrop_Day_Multiplier = 1; //increase the chance to find item
		public const int kDebug_DropRate_Multiplier = 1;	//Increase the quantity of reward dropped on monsters and in chests. Applies to day and night monsters tables.
		public const int kDebug_ComboRewardMultiplier = 1; //Increase the quantity of reward given on combos
		public const int kDebug_DudeMaxHealthMultiplier = 1; //increase the maximum health. Applies at game start and at level up
		public const int kDebug_DudeAttackMultiplier = 1; //increase Attack power. Applies at game start and at level up
		public const int kDebug_DudeExpMultiplier = 1; //increase exp gotten after kill is dropped by monster and exp needed to level up

		//GENERAL
		public const int kMaxGameSlots = 3; //maximum number of slots for saving a game
		/// <summary>
		/// Colours are 0 to 1 fractions; for example .453125 is 116 out of 256.
		/// </summary>
		public static Color kBlock_Clay_Color = new Color(.453125f, .30078125f, .1953125f, 1f);
		public static Color kBlock_Cloth_Color = new Color(.3828125f, .1953125f, .6484375f, 1f);
		public static Color kBlock_Stone_Color = new Color(.49609375f, .59375f, .6171875f, 1);
		public static Color kBlock_Wood_Color = new Color(.82421875f, .51953125f, .08203125f, 1);
		public static Color kBlock_Mana_Color = new Color(0, .28515625f, .4453125f, 1);
		public static Color kBlock_Grain_Color = new Color(.90234375f, .171875f, .171875f, 1);
		public static Color kNight_Block_Color = new Color(.05078125f, .5234375f, .796875f, 1);
		public static Color kBlock_None_Color = new Color(1, 1, 1, 1);
		public const string kSavedGamePrefix = "gridlandSavefile";
		public const string kSavedGameSuffix = ".sav"; //all the savefiles will end up as folling: gridlandSavefile1.sav | gridlandSavefile2.sav | ... . We use this to compose the complete file path and name where we save.

		/// <summary>
		/// 2147483647 stands in for an unbounded count.
		/// </summary>
		public const int kInt_Infinity = int.MaxValue; //maximum value for a signed int in C#
		public const string kVolume_Music = "volume_music";	//volume stored in player prefs
		public const string kVolume_FX = "volume_fx";	//volume stored in player prefs

		//Tween keys
		public const string kTweenparam_Time = "time";
		public const string kTweenparam_Delay = "delay";
		public const string kTweenparam_Alpha = "alpha";
		public const string kTweenparam_Amount = "amount";
		public const string kTweenparam_From = "from";
		public const string kTweenparam_To = "to";
		public const string kTweenparam_IsLocal = "islocal";
		public const string kTweenparam_PosX = "x";
		public const string kTweenparam_PosY = "y";
		public const string kTweenparam_Scale = "scale";
		public const string kTweenparam_OnStart_Target = "onstarttarget";
		public const string kTweenparam_OnStart_Callback = "onstart";
		public const string kTweenparam_OnComplete_Target = "oncompletetarget";
		public const string kTweenparam_OnComplete_Callback = "oncomplete";
		public const string kTweenparam_OnComplete_params = "oncompleteparams";
		public const string kTweenparam_OnUpdate_Target = "onupdatetarget";
		public const string kTweenparam_OnUpdate_Callback = "onupdate";
		public const string kTweenparam_IgnoreTimeScale = "ignoretimescale";
		public const string kTweenparam_EaseType = "easetype";

		//Paramter keys
		public const string kParam_IsDay = "is_day";
		public const string kParam_Building = "building";
		public const string kParam_Direction = "direction";
		public const string kParam_Walking = "walking";
		public const string kParam_CarryBlock = "carry_block";
		public const string kParam_Die = "die";
		public const string kParam_Attack = "attack";
		public const string kParam_HasSword = "has_sword";
		public const string kParam_SwordLevel = "sword_level";
		public const string kParam_Looting = "looting";
		public const string kParam_Open = "open";
		public const string kParam_Teleport = "teleport";
		public const string kParam_Spell = "spell";
		public const string kParam_Reset = "reset";
		/// <summary>
		/// The start trigger shares the animator parameter named "climb".
		/// </summary>
		public const string kParam_Start = "climb"; //Climb parameter also doubles as the start parameter
		public const string kParam_FastStart = "fast_start";
		public const string kParam_Land = "land";
		public const string kParam_WingBuffet = "wing_buffet_s";
		public const string kParam_FireBlast = "fire_blast_s";
		public const string kParam_IceBeam = "ice_beam_s";
		public const string kParam_Bite = "bite";
		public const string kParam_ShootFireBall = "shoot_fire_ball";

		//Animation callbacks
		public const string kAnimation_Callback_Attack = "onAttackLastFrame";
		public const string kAnimation_Callback_Die = "onDieLastFrame";
		public const string kAnimation_Callback_Looting_Phase2 = "onLootAnimationPhase2";
		public const string kAnimation_Callback_Looting_Finished = "onLootAnimationFinished";
		public const string kAnimation_Callback_Spell_Finished = "onSpellLastFrame";

		//Prefabs path
		public const string kPath_Projectile = "Projectile";
		public const string kPath_Treasure = "Treasure";
		public const string kPath_Bomb = "Bomb";
		public const string kPath_Potion = "Potion";
		public const string kPath_ArmorPack = "ArmorPack";
		public const string kPath_Gem = "Gem";
		public const string kPath_CallDragon = "CallDragon";

		//Counters
		public const string kCount_Gathered = "gathered";
		public const string kCount_Killed = "killed";
		public const string kCount_Deaths = "deaths";
		public const string kCount_Nights = "nights";
		/// <summary>
		/// Stored counter keys; changing a string loses values already saved under the old key.
		/// </summary>
		public const string kCount_Level = "levl";
		public const string kCount_Atonce = "atonces";
		public const string kCount_CasualNights = "casual_nights";
		public const string kCount_Row = "row";
		public const string kCount_Loot = "loot";
		public const string kCount_Cast = "cast";
		public const string kCount_Dragons = "dragons";
		public const string kCount_Prestige = "prestige";
		public const string kCount_Swapped = "tiles_swapped";
		public const string kCount_Chain = "chain";

		//Gameplay values
		public const float kVisual_SecurityMargin = .5f; //margine applied to the spawn bounds to avoid monsters popping completely inside the screen.

		/// <summary>
		/// Max life grows linearly: at level 3 it is 20 + 3 * 10 = 50 if level counts from zero.
		/// </summary>
		public const int kMaxLife_Base = 20;
		public const int kMaxLife_Per_Level = 10;
		public const int kMaxMana_Base = 3;
		public const int kLevelProgression_Base = 40;
		public const int kLevelprogression_Exponent = 2;
		public const float kDeath_After_Duration = 3f;
		public const float kDeath_Before_Duration = 1f;

		public const float kProjectile_MaxHeight = 1.45f;

		public const float kProjectile_MaxCollision_Distance = .1f;

		/// <summary>
		/// 180 divided by pi.
		/// </summary>
		public const float kAngle_RadiansToDegrees = 57.29578f;
		public const float kAttackRange_FireElemental = 2;
		public const float kAttackRange_Skeleton = 2;
		public const float kAttackRange_Lizardman = 2;
		public const float kAttackRange_Warlock = 2;
		public const float kLich_Cooldown_Spell = 2.4f;
		public const float kLich_Cooldown_Teleport = 8f;
		public const float kLich_FadeInOut_Duration = 1f;

		public const float kDragon_Land_Duration = 3f;
		public const float kDragon_Roar_Duration = 3f;

		//Treasure probabilities
		public const float kTreasure_Probabilities_Rare = 0.15f;
		public const float kTreasure_Probabilities_Uncommon = 0.35f;
		public const float kTreasure_Probabilities_Common = 1f;
		public const float kTreasure_GemDropRate = 0.05f;
		
		//Items
		public const int kEffect_Explosion_Damage = 30;
		public const int kEffect_Bomb_Damage = 20;
		public const int kSpell_Cost = 3;
		public const float kEffect_Spell_Freeze_Duration = 15f;
		public const float kEffect_Spell_Haste_Duration = 30f;
		public const float kEffect_Slide_Duration = .25f;
		public const float kEffect_Dragon_Freeze_Duration = 4f;
		public const float kEffect_Dragon_Fire_Duration = 5f;
		public const float kEffect_Dragon_Fire_Burn_Delay = .2f;
		public const int kEffect_Dragon_Fire_Damage = 2;
		public const int kTower_RequiredGems_Number = 4;
		public const float kPrestige_Multiplier = .5f;

		//Grid
		public const float kGround_Y = 2.458f;

		public const int kCelestial_Day_Steps = 20;
		public const int kCelestial_Night_Steps = 15;
		public const float kCelestial_Move_Step_Anim_Duration = 1f;
		public const float kCelestial_Move_Vertical_Anim_Duration = .8f;

		public const int kBlock_Max_Space = 30;

		public const float kCascade_Time_Per_Tile = 0.2f;
		public const float kCascade_Row_Delay = 0.05f;

		//Scene Lab
		public const float kSwap_Duration = 0.2f;
		public const float kChangePhase_Duration = 0.6f;
		public const float kTile_FadeInOut_Duration = .8f;
		public const float kTime_To_Tween_Hole = .2f;
}
