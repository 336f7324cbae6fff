// The scene, in its plainest working form: every object, prefab, asset and animator clip that the
// game's scripts read, as the Unity scene and its prefabs would hold them. Art and sound are blank
// placeholders named after their role; the game values are plain tables.
using System.Collections.Generic;
using LFG_50;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scene construction as static methods. Host calls Build once, after the engine and the
/// event dispatcher are reset. The monsters_ table is the only state kept between calls, and it is
/// filled while the factories are built.
/// </summary>
public static class Scene
{
	/// <summary>Layer numbers that LayerMask.NameToLayer gives.</summary>
	const int kPuzzleLayer = 8, kBuildingLayer = 9;

	/// <summary>
	/// The order of steps matters. The camera comes first because Host turns tile and building
	/// colliders into screen points through Camera.main. BuildFactories must run before BuildWorld
	/// and BuildInterface, because it fills monsters_ and the pool. BuildInterface also needs the
	/// world, puzzle and audio objects built before it.
	/// </summary>
	public static void Build()
	{
		Engine.BeginLoad();
		// monsters_ is static, so it would otherwise still hold a previous build's monsters when
		// lookups are made below.
		monsters_.Clear();
		GameObject camera = Make("Main Camera", null, 0, 0);
		camera.transform.position = new Vector3(0, 0, -10);
		Camera.main = camera.AddComponent<Camera>();
		Camera.main.orthographicSize = 8;

		GameObject canvas = Make("Canvas", null, 0, 0);
		AudioManager audio = BuildAudio();
		Make("BackgroundManager", null, 0, 0).AddComponent<BackgroundManager>();
		BuildFactories();
		WorldManager world = BuildWorld();
		PuzzleManager puzzle = BuildPuzzle();
		BuildInterface(canvas, world, puzzle, audio);
		Engine.EndLoad();
	}

	// ---- Helpers

	static GameObject Make(string name, Transform parent, float x, float y, bool active = true)
	{
		// The object is parented before its position is set, so x and y are local to the parent. z
		// is always 0, and the active flag is applied last.
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	static Sprite Art(string name)
	{
		// Each call makes its own 100 by 100 texture at 100 pixels per unit with a centred pivot.
		// Sprites therefore never share a texture.
		Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100);
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// Names run from 0 to count minus 1. For example, Arts("corruption", 4) gives corruption0
	/// through corruption3.
	/// </summary>
	static Sprite[] Arts(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
			sprites[i] = Art(name + i);
		return sprites;
	}

	/// <summary>
	/// Each renderer gets its own new Material rather than a shared one.
	/// </summary>
	static SpriteRenderer Renderer(GameObject go, string art)
	{
		SpriteRenderer r = go.AddComponent<SpriteRenderer>();
		r.sprite = Art(art);
		r.sharedMaterial = new Material();
		return r;
	}

	/// <summary>
	/// The layer is set on the whole GameObject, not only on the collider. The default is layer 0,
	/// while puzzle tiles and buildings pass kPuzzleLayer and kBuildingLayer.
	/// </summary>
	static BoxCollider2D Box(GameObject go, float width, float height, int layer = 0)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		go.layer = layer;
		return box;
	}

	/// <summary>
	/// Events are read as flat pairs: a boxed float time, then a function name. For example, 0.8f,
	/// "onAttackLastFrame" adds one event at 0.8 s. Passing an int time such as 1 would fail the
	/// (float) cast. A null parameter names the clip "default".
	/// </summary>
	static AnimationClip Clip(string parameter, object value, float length, bool loop, params object[] events)
	{
		AnimationClip clip = new AnimationClip { name = parameter ?? "default", parameter = parameter, value = value, length = length, loop = loop };
		for (int i = 0; i < events.Length; i += 2)
			clip.events.Add(new AnimationEvent { time = (float)events[i], functionName = (string)events[i + 1] });
		return clip;
	}

	/// <summary>
	/// With no clips, the animator's clip list stays empty, as for blocks, projectiles and
	/// buildings.
	/// </summary>
	static Animator Animate(GameObject go, params AnimationClip[] clips)
	{
		Animator animator = go.AddComponent<Animator>();
		animator.clips.AddRange(clips);
		return animator;
	}

	/// <summary>
	/// An existing Button is reused if there is one, but an Image is always added. The listener
	/// stores the target, the method name and an optional argument, so the call is made by name
	/// when the button is clicked.
	/// </summary>
	static Button Press(GameObject go, Object target, string method, object argument = null)
	{
		Button button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
		go.AddComponent<Image>();
		button.onClick.AddPersistentListener(target, method, argument);
		return button;
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Make(name, parent, 0, 0).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Callers keep the returned template. The object passed in is what was built, and it is not
	/// itself the stored prefab.
	/// </summary>
	static T Template<T>(T obj) where T : Object
	{
		return Engine.MakeTemplate(obj);
	}

	// ---- Audio

	static AudioManager BuildAudio()
	{
		GameObject go = Make("AudioManager", null, 0, 0);
		AudioManager audio = go.AddComponent<AudioManager>();
		// Every public AudioClip field gets a one-channel clip at 1000 Hz, named after the field.
		// A name containing "music" gets 60000 samples (60 s); any other gets 500 samples (0.5 s).
		foreach (var field in typeof(AudioManager).GetFields())
			if (field.FieldType == typeof(AudioClip))
				field.SetValue(audio, AudioClip.Create(field.Name, field.Name.Contains("music") ? 60000 : 500, 1, 1000, false));
		audio.music_channel_ = Make("Music", go.transform, 0, 0).AddComponent<AudioSource>();
		audio.sound_channels_ = new List<AudioSource>();
		// Four effect channels are made, named Effects0 to Effects3, next to one music channel.
		for (int i = 0; i < 4; i++)
			audio.sound_channels_.Add(Make("Effects" + i, go.transform, 0, 0).AddComponent<AudioSource>());
		return audio;
	}

	// ---- Resources, monsters, the pool and the Resources assets

	static readonly Dictionary<Monster.MonsterType, Monster> monsters_ = new Dictionary<Monster.MonsterType, Monster>();

	/// <summary>type, health, damage, xp, range, arrow speed, magic projectiles, speed</summary>
	static readonly object[][] kMonsters = {
		new object[] { typeof(Rat), 4, 1, 2, 0f, 0f, false, 1.0f },
		new object[] { typeof(Spider), 6, 2, 3, 0f, 0f, false, 1.2f },
		new object[] { typeof(Zombie), 10, 2, 4, 0f, 0f, false, 0.6f },
		new object[] { typeof(Skeleton), 8, 2, 5, 2f, 3f, false, 0.8f },
		new object[] { typeof(LizardMan), 12, 3, 6, 2.5f, 3f, false, 0.9f },
		new object[] { typeof(Warlock), 10, 3, 6, 3f, 3f, true, 0.7f },
		new object[] { typeof(WaterElemental), 14, 3, 7, 0f, 0f, false, 0.7f },
		new object[] { typeof(Imp), 6, 2, 4, 0f, 0f, false, 1.5f },
		new object[] { typeof(EarthElemental), 20, 4, 9, 0f, 0f, false, 0.5f },
		new object[] { typeof(FireElemental), 14, 4, 8, 2.5f, 3f, false, 0.8f },
		new object[] { typeof(HauntedArmour), 18, 4, 9, 0f, 0f, false, 0.6f },
		new object[] { typeof(Demon), 24, 5, 12, 0f, 0f, false, 0.9f },
		new object[] { typeof(Lich), 20, 4, 15, 3f, 3f, true, 0.6f },
	};

	/// <summary>
	/// Each entity gets a renderer named after it, a box collider on layer 0 and an animator with
	/// the given clips.
	/// </summary>
	static GameObject Entity(string name, System.Type type, float width, float height, params AnimationClip[] clips)
	{
		GameObject go = Make(name, null, 0, 0);
		go.AddComponent(type);
		Renderer(go, name);
		Box(go, width, height);
		Animate(go, clips);
		return go;
	}

	/// <summary>
	/// The order is fixed as walking, attack, die. DragonPrefab removes index 2, so it depends on
	/// die staying third.
	/// </summary>
	static AnimationClip[] FighterClips()
	{
		return new[] {
			Clip("walking", true, 0.5f, true),
			Clip("attack", true, 0.8f, true, 0.8f, "onAttackLastFrame"),
			Clip("die", null, 0.8f, false, 0.8f, "onDieLastFrame"),
		};
	}

	/// <summary>
	/// Row values are cast back to exact boxed types. Columns 1 to 3 must be int, columns 4, 5 and
	/// 7 float, and column 6 bool; an int in a float column would throw InvalidCastException.
	/// </summary>
	static Monster MonsterPrefab(object[] row)
	{
		System.Type type = (System.Type)row[0];
		List<AnimationClip> clips = new List<AnimationClip>(FighterClips());
		// Only the Lich gets the spell clip and the teleport clip. The teleport clip's two events
		// fire at 0.4 s and 0.8 s of its 1.0 s length.
		if (type == typeof(Lich))
		{
			clips.Add(Clip("spell", true, 1.0f, false, 1.0f, "onSpellLastFrame"));
			clips.Add(Clip("teleport", null, 1.0f, false, 0.4f, "onMaterializeOut", 0.8f, "onMaterializeIn"));
		}
		GameObject go = Entity(type.Name, type, 0.8f, 1.0f, clips.ToArray());
		Monster m = go.GetComponent<Monster>();
		// The class name must match a MonsterType member exactly, or Enum.Parse throws.
		m.type_ = (Monster.MonsterType)System.Enum.Parse(typeof(Monster.MonsterType), type.Name);
		m.base_health_ = (int)row[1];
		m.base_damage_ = (int)row[2];
		m.xp_ = (int)row[3];
		m.range_ = (float)row[4];
		m.base_arrow_speed_ = (float)row[5];
		m.magic_projectiles_ = (bool)row[6];
		// is_normal_arrow_ is false only for FireElemental. Every other row, including those with
		// no range, gets true.
		m.is_normal_arrow_ = type != typeof(FireElemental);
		m.base_speed_ = (float)row[7];
		// The health bar sits 0.8 above the monster's origin, and its bar object is nested under
		// it.
		m.barParent = Make("HealthBarParent", go.transform, 0, 0.8f);
		m.healthBar = Make("HealthBar", m.barParent.transform, 0, 0);
		Renderer(m.healthBar, "health_bar");
		// The table keeps the built monster, keyed by type, so a repeated type would replace the
		// earlier entry. The template is returned, but BuildFactories does not use it.
		monsters_[m.type_] = m;
		return Template(m);
	}

	/// <summary>
	/// monsters_by_level_ follows the order of the monsters argument. Resources given no monsters
	/// get an empty array. A type that MonsterPrefab has not built yet makes the monsters_ lookup
	/// throw KeyNotFoundException.
	/// </summary>
	static Resource MakeResource(Transform parent, Resource.ResourceType type, Resource.NightEffectType effect, params Monster.MonsterType[] monsters)
	{
		Resource r = Make(type.ToString(), parent, 0, 0).AddComponent<Resource>();
		r.type_ = type;
		r.night_effect_ = effect;
		// Five multipliers match the five day and five night level sprites made just below.
		r.multipliers_ = new[] { 1, 2, 3, 4, 5 };
		r.day_default_sprite_ = Art(type + "_day");
		r.night_default_sprite_ = Art(type + "_night");
		r.day_sprites_by_level_ = Arts(type + "_day_", 5);
		r.night_sprites_by_level_ = Arts(type + "_night_", 5);
		r.dragon_sprite_ = Art(type + "_dragon");
		r.monsters_by_level_ = new Monster[monsters.Length];
		for (int i = 0; i < monsters.Length; i++)
			r.monsters_by_level_[i] = monsters_[monsters[i]];
		return r;
	}

	static void BuildFactories()
	{
		// All 13 monster rows are built before any MakeResource call, which is what the lookups in
		// MakeResource need.
		foreach (object[] row in kMonsters)
			MonsterPrefab(row);
		MonsterFactory mf = Make("MonsterFactory", null, 0, 0).AddComponent<MonsterFactory>();
		// The Dragon is not in this list, because DragonPrefab adds it to monsters_ only later,
		// when the pool is built.
		mf.monster_factory_ = new List<Monster>(monsters_.Values);

		GameObject factory = Make("ResourceFactory", null, 0, 0);
		ResourceFactory rf = factory.AddComponent<ResourceFactory>();
		rf.corruptionFrames = Arts("corruption", 4);
		// Removal frames (0.05 s each) end before the combo's 0.2 s hole fade, so their holes fill with it.
		rf.explosion1Frames = Arts("explosion1_", 2);
		rf.explosion2Frames = Arts("explosion2_", 2);
		// Six resources are made. Grain, Clay and Cloth spawn five monsters each, while Wood,
		// Stone and Mana use a different night effect and have no monsters. Lich and LizardMan
		// each appear under two resources.
		rf.resource_factory_ = new List<Resource> {
			MakeResource(factory.transform, Resource.ResourceType.Grain, Resource.NightEffectType.Spawn,
				Monster.MonsterType.Rat, Monster.MonsterType.Spider, Monster.MonsterType.Zombie, Monster.MonsterType.Skeleton, Monster.MonsterType.LizardMan),
			MakeResource(factory.transform, Resource.ResourceType.Wood, Resource.NightEffectType.Shield),
			MakeResource(factory.transform, Resource.ResourceType.Stone, Resource.NightEffectType.Sword),
			MakeResource(factory.transform, Resource.ResourceType.Clay, Resource.NightEffectType.Spawn,
				Monster.MonsterType.Imp, Monster.MonsterType.Warlock, Monster.MonsterType.WaterElemental, Monster.MonsterType.EarthElemental, Monster.MonsterType.Lich),
			MakeResource(factory.transform, Resource.ResourceType.Cloth, Resource.NightEffectType.Spawn,
				Monster.MonsterType.FireElemental, Monster.MonsterType.LizardMan, Monster.MonsterType.HauntedArmour, Monster.MonsterType.Demon, Monster.MonsterType.Lich),
			MakeResource(factory.transform, Resource.ResourceType.Mana, Resource.NightEffectType.DragonAttack),
		};

		// Resources assets: the chest and the loot items the hero holds up.
		GameObject chest = Entity("Treasure", typeof(TreasureChest), 0.6f, 0.6f, Clip("open", null, 0.5f, false, 0.5f, "onTreasureOpened"));
		// The chest is registered under "Treasure". Its single 0.5 s open clip fires
		// onTreasureOpened at its last moment.
		Resources.Register("Treasure", Template(chest));
		// Each loot item is only a renderer and is registered under its own name.
		foreach (string item in new[] { "Bomb", "Potion", "ArmorPack", "Gem", "CallDragon" })
		{
			GameObject loot = Make(item, null, 0, 0);
			Renderer(loot, item);
			Resources.Register(item, Template(loot));
		}

		GameObject pool = Make("Pool", null, 0, 0);
		Pool p = pool.AddComponent<Pool>();
		p.items_ = new List<PoolableItem>();
		// Blocks and reward tiles get 40 pooled objects each.
		AddPooled(p, BlockPrefab(), 40);
		AddPooled(p, RewardTilePrefab(), 40);
		// A night ends after 15 kills, so it holds 15 shooters, each with at most 4 shots in flight (the longest
		// flight, a Skeleton's 3 * 2 / 2 + 0.2 = 3.2 s, over its 0.8 s attack clip), and the dragon's fireball.
		AddPooled(p, ProjectilePrefab(), Constants.kCelestial_Night_Steps * 4 + 1);
		// The fire and freeze effects have colliders and renderers but no animator clips; two of
		// each are pooled.
		AddPooled(p, Entity("FireEffect", typeof(FireEffect), 1.5f, 1.0f), 2);
		AddPooled(p, Entity("FreezeEffect", typeof(FreezeEffect), 1.5f, 1.0f), 2);
		// Only one Dragon is pooled.
		AddPooled(p, DragonPrefab(), 1);
	}

	/// <summary>
	/// The pool's items_ list must already exist, as set just after the Pool component is added.
	/// Each entry starts with an empty list of live objects.
	/// </summary>
	static void AddPooled(Pool pool, GameObject prefab, int number)
	{
		PoolableItem item = new PoolableItem();
		item.gameobject_ = Template(prefab);
		item.number_ = number;
		item.items_ = new List<GameObject>();
		pool.items_.Add(item);
	}

	/// <summary>
	/// Blocks carry a collider on layer 0 and an empty animator, unlike reward tiles, which have
	/// neither.
	/// </summary>
	static GameObject BlockPrefab()
	{
		GameObject go = Make("Block", null, 0, 0);
		go.AddComponent<Block>();
		Renderer(go, "block");
		Box(go, 0.5f, 0.5f);
		Animate(go);
		return go;
	}

	static GameObject RewardTilePrefab()
	{
		GameObject go = Make("ComboRewardTile", null, 0, 0);
		ComboRewardTile tile = go.AddComponent<ComboRewardTile>();
		tile.sprite = Renderer(go, "reward_tile");
		return go;
	}

	/// <summary>
	/// The projectile has one collider and three child renderers named Arrow, Fire and Magic.
	/// </summary>
	static GameObject ProjectilePrefab()
	{
		GameObject go = Make("Projectile", null, 0, 0);
		go.AddComponent<Projectile>();
		Box(go, 0.3f, 0.3f);
		Animate(go);
		foreach (string child in new[] { "Arrow", "Fire", "Magic" })
			Renderer(Make(child, go.transform, 0, 0), child);
		return go;
	}

	static GameObject DragonPrefab()
	{
		List<AnimationClip> clips = new List<AnimationClip>(FighterClips());
		// This removes the shared 0.8 s die clip so it can be replaced by the Dragon's own.
		clips.RemoveAt(2);
		// This die clip lasts 1.5 s and has two events, one at 1.0 s and one at its end. The
		// function names are used as written.
		clips.Add(Clip("die", null, 1.5f, false, 1.0f, "onDieLastframe", 1.5f, "onDragonDieLastFrame"));
		clips.Add(Clip("land", null, 0.5f, false));
		clips.Add(Clip("wing_buffet_s", null, 1.0f, false, 0.5f, "onFlap", 1.0f, "onFlapEnded"));
		clips.Add(Clip("fire_blast_s", null, 1.0f, false, 0.6f, "spawnFireEffect"));
		clips.Add(Clip("ice_beam_s", null, 1.0f, false, 0.6f, "spawnFreezeEffect"));
		clips.Add(Clip("bite", null, 0.8f, false, 0.8f, "onBiteLastFrame"));
		clips.Add(Clip("shoot_fire_ball", null, 0.8f, false, 0.5f, "launchFireball"));
		// The Dragon is not templated here; AddPooled does that when this object is passed to it.
		GameObject go = Entity("Dragon", typeof(Dragon), 2.0f, 1.5f, clips.ToArray());
		Dragon dragon = go.GetComponent<Dragon>();
		dragon.type_ = Monster.MonsterType.Dragon;
		dragon.base_health_ = 60;
		dragon.base_damage_ = 5;
		dragon.xp_ = 50;
		dragon.range_ = 4f;
		dragon.base_arrow_speed_ = 4f;
		dragon.base_speed_ = 0.5f;
		// The health bar sits higher than a monster's (1.2 instead of 0.8) and has a HealthBack
		// object beside it.
		dragon.barParent = Make("HealthBarParent", go.transform, 0, 1.2f);
		dragon.healthBar = Make("HealthBar", dragon.barParent.transform, 0, 0);
		Renderer(dragon.healthBar, "dragon_health_bar");
		dragon.healthBack = Make("HealthBack", dragon.barParent.transform, 0, 0);
		// ShootPoint sits left of and above the Dragon's origin.
		Make("ShootPoint", go.transform, -0.8f, 0.3f);
		// monsters_ gets the Dragon object itself, while the pool stores its template.
		monsters_[Monster.MonsterType.Dragon] = dragon;
		return go;
	}

	// ---- The world above: buildings, the sun, the hero, the storage

	/// <summary>A building named name of class type and kind, fed by resource, at x, with levels levels; each level
	/// costs 30 times its number of each of costTypes.</summary>
	static Building MakeBuilding(Transform parent, string name, System.Type type, Building.BuildingType kind, Resource.ResourceType resource, float x, int levels, params Resource.ResourceType[] costTypes)
	{
		// Every building sits at y 4.2, above the puzzle grid pivot at y -3.5.
		GameObject go = Make(name, parent, x, 4.2f);
		Building b = (Building)go.AddComponent(type);
		b.type_ = kind;
		b.related_resource_ = resource;
		// Buildings are put on kBuildingLayer. Host's tap BUILDING aims at the centre of this 1.2
		// by 1.5 collider.
		Box(go, 1.2f, 1.5f, kBuildingLayer);
		b.build_pivot_ = Make("BuildPivot", go.transform, 0, -1.7f).transform;
		DayNight_Art_Toggle art = go.AddComponent<DayNight_Art_Toggle>();
		art.day_sprite = Renderer(Make("Day", go.transform, 0, 0), name + "_day");
		art.night_sprite = Renderer(Make("Night", go.transform, 0, 0), name + "_night");
		// Only the day sprite is given sorting order 1; the night sprite keeps the default.
		art.day_sprite.sortingOrder = 1;
		CostBarsPivot bars = Make("CostBars", go.transform, 0, 1.0f).AddComponent<CostBarsPivot>();
		bars.progress_bars_ = new ProgressBar[costTypes.Length];
		for (int i = 0; i < costTypes.Length; i++)
		{
			// Cost bars are stacked 0.3 apart, one per cost type. A building with no cost types,
			// such as the Tower, gets no bars.
			ProgressBar bar = Make("ProgressBar" + i, bars.transform, 0, 0.3f * i).AddComponent<ProgressBar>();
			bar.background_ = Make("Background", bar.transform, 0, 0);
			bar.foreground_ = Make("Foreground", bar.transform, 0, 0);
			Renderer(bar.background_, "bar_back");
			Renderer(bar.foreground_, "bar_front");
			bars.progress_bars_[i] = bar;
		}
		b.pivot_ = bars;
		b.levels_ = new BuildingLevel[levels];
		for (int level = 0; level < levels; level++)
		{
			BuildingLevel l = new BuildingLevel();
			l.daySprite_ = Art(name + "_day_" + level);
			l.nightSprite_ = Art(name + "_night_" + level);
			// priority_ and tile_mod count from 1, while required_level_ counts from 0.
			l.priority_ = level + 1;
			l.tile_mod = level + 1;
			l.required_level_ = level;
			l.cost_ = new BuildingLevel_Cost[costTypes.Length];
			for (int i = 0; i < costTypes.Length; i++)
				l.cost_[i] = new BuildingLevel_Cost { resource_type_ = costTypes[i], amount_ = 30 * (level + 1) };
			// Levels start with no resources gathered.
			l.current_resources_ = new BuildingLevel_Cost[0];
			b.levels_[level] = l;
		}
		Animate(go);
		return b;
	}

	static WorldManager BuildWorld()
	{
		GameObject go = Make("WorldManager", null, 0, 0);
		WorldManager world = go.AddComponent<WorldManager>();
		Transform pivot = Make("WorldPivot", go.transform, 0, 0).transform;
		world.world_pivot_ = pivot;
		world.left_side_ = Make("LeftSide", pivot, -4.5f, Constants.kGround_Y).transform;
		world.right_side_ = Make("RightSide", pivot, 4.5f, Constants.kGround_Y).transform;
		world.star_pivot_ = Make("Star", go.transform, 0, 0, false);
		Renderer(world.star_pivot_, "star");
		world.entities_ = new List<WorldEntity>();

		// Home is given no cost types, so each of its 4 levels has an empty cost list.
		Home home = (Home)MakeBuilding(pivot, "Home", typeof(Home), Building.BuildingType.Home, Resource.ResourceType.Grain, -3.6f, 4);
		home.prestige_dependency_type_ = Building.BuildingType.Sawmill;
		// The dependency levels and storage sizes each have 4 entries, one per Home level. Storage
		// grows from 2 by 3 (6 blocks) to 4 by 4 (16 blocks).
		home.prestige_dependency_levels_ = new[] { -1, 0, 1, 2 };
		home.storage_dimensions_ = new[] {
			new StorageResolution { rows_ = 2, cols_ = 3 }, new StorageResolution { rows_ = 3, cols_ = 3 },
			new StorageResolution { rows_ = 3, cols_ = 4 }, new StorageResolution { rows_ = 4, cols_ = 4 } };
		// Buildings are listed left to right, 1.5 apart from -3.6 to 3.9. Host's FindBuilding and
		// BuildingNames search this list, matching names by type_ ignoring case.
		world.building_collection_ = new List<Building> {
			home,
			MakeBuilding(pivot, "Sawmill", typeof(Sawmill), Building.BuildingType.Sawmill, Resource.ResourceType.Wood, -2.1f, 5, Resource.ResourceType.Wood),
			MakeBuilding(pivot, "Blacksmith", typeof(Blacksmith), Building.BuildingType.Blacksmith, Resource.ResourceType.Stone, -0.6f, 5, Resource.ResourceType.Stone, Resource.ResourceType.Wood),
			MakeBuilding(pivot, "Bricklayer", typeof(Bricklayer), Building.BuildingType.Bricklayer, Resource.ResourceType.Clay, 0.9f, 5, Resource.ResourceType.Wood, Resource.ResourceType.Stone),
			MakeBuilding(pivot, "Weaver", typeof(Weaver), Building.BuildingType.Weaver, Resource.ResourceType.Cloth, 2.4f, 5, Resource.ResourceType.Clay, Resource.ResourceType.Wood),
			MakeBuilding(pivot, "Tower", typeof(Tower), Building.BuildingType.Tower, Resource.ResourceType.Mana, 3.9f, 1),
		};

		GameObject sun = Make("Celestial", go.transform, 0, 0);
		Celestial celestial = sun.AddComponent<Celestial>();
		Renderer(sun, "sun");
		Animate(sun).SetBool("is_day", true); // as the game starts, by day
		// The four nodes trace the sun's path: rising at the left edge, up to 6.5 high across from
		// -4 to 4, and setting at the right.
		celestial.node_sunrise_ = Make("NodeSunrise", go.transform, -4.5f, 5.5f).transform;
		celestial.node_first_step_ = Make("NodeFirstStep", go.transform, -4.0f, 6.5f).transform;
		celestial.node_last_step_ = Make("NodeLastStep", go.transform, 4.0f, 6.5f).transform;
		celestial.node_sunset_ = Make("NodeSunset", go.transform, 4.5f, 5.5f).transform;
		world.celestial_ = celestial;

		// The hero sits on the world pivot at ground height, as the sides do.
		GameObject hero = Make("Dude", pivot, 0, Constants.kGround_Y);
		Dude dude = hero.AddComponent<Dude>();
		Renderer(hero, "hero");
		Box(hero, 0.6f, 1.0f);
		Animate(hero,
			Clip("walking", true, 0.5f, true),
			Clip("attack", true, 0.6f, true, 0.6f, "onAttackLastFrame"),
			Clip("building", true, 0.5f, true, 0.25f, "onHammer"),
			Clip("carry_block", true, 0.5f, true),
			Clip("looting", true, 1.2f, true, 0.5f, "onLootAnimationPhase2", 1.2f, "onLootAnimationFinished"),
			Clip("die", null, 1.0f, false, 1.0f, "onDieLastFrame"));
		dude.base_speed_ = 3.0f;
		// The level-up object starts inactive.
		dude.levelUp = Make("LevelUp", hero.transform, 0, 1.0f, false);
		Make("Block_Pivot", hero.transform, 0, 0.8f); // AI_MoveBlock finds it by name to carry a block
		world.dude_ = dude;

		GameObject store = Make("ResourceStorage", pivot, -2.5f, 1.0f);
		ResourceStorage storage = store.AddComponent<ResourceStorage>();
		storage.spaceBetweenBlocks = 0.55f;
		storage.gridBlockBase = Make("GridBlockBase", store.transform, 0, 0).transform;
		storage.blockContainers = new GameObject[3];
		for (int i = 0; i < 3; i++)
			storage.blockContainers[i] = Make("BlockContainer" + (i + 2), store.transform, 0, 0);
		world.storage_ = storage;

		GameObject bomb = Make("BombExplosion", null, 0, 0);
		bomb.AddComponent<BombExplosion>();
		// The explosion clip has no parameter, so it is named "default". It fires OnExplosionEnded
		// at its 0.8 s end.
		Animate(bomb, Clip(null, null, 0.8f, false, 0.8f, "OnExplosionEnded"));
		world.bombExplosion_ = Template(bomb);
		// The floating gem sits at the Tower's x and has no clips.
		world.floatingGemAnimator = Animate(Make("FloatingGem", go.transform, 3.9f, 5.5f));
		return world;
	}

	// ---- The puzzle below

	static PuzzleManager BuildPuzzle()
	{
		GameObject square = Make("Square", null, 0, 0);
		// The Item is a child of this square, so its 0.5 collider and sprite are scaled by 2 with
		// it.
		square.transform.localScale = new Vector3(2, 2, 1);
		square.AddComponent<Square>();
		GameObject tile = Make("Item", square.transform, 0, 0);
		Item item = tile.AddComponent<Item>();
		Box(tile, 0.5f, 0.5f, kPuzzleLayer);
		item.sprite_ = Renderer(tile, "tile");
		item.background_ = Renderer(Make("Background", tile.transform, 0, 0), "tile_background");
		item.backgrounds_day = Arts("background_day", 5);
		item.backgrounds_night = Arts("background_night", 5);
		// The selected and explosion frames start inactive.
		item.selected_frame_ = Make("SelectedFrame", tile.transform, 0, 0, false);
		item.explosion_frame_ = Make("ExplosionFrame", tile.transform, 0, 0, false);
		SpriteCycler cycler = item.explosion_frame_.AddComponent<SpriteCycler>();
		cycler.spriteRenderer = Renderer(item.explosion_frame_, "explosion_frame");
		cycler.father = item;
		// The cycler is given an empty sprite list.
		cycler.sprites = new Sprite[0];
		square.GetComponent<Square>().item_ = item;

		GameObject go = Make("PuzzleManager", null, 0, 0);
		PuzzleManager puzzle = go.AddComponent<PuzzleManager>();
		// The input handler shares the PuzzleManager's object, which Host relies on when it checks
		// that the board is shown before a building tap.
		go.AddComponent<Puzzle_InputHandler>();
		// The square becomes the grid's template, and every grid cell is made from it.
		puzzle.grid_square_prefab_ = Template(square);
		puzzle.grid_pivot_ = Make("GridPivot", go.transform, 0, -3.5f).transform;
		return puzzle;
	}

	// ---- The interface

	static GameObject Panel(string name, Transform parent, bool active = true)
	{
		return Make(name, parent, 0, 0, active);
	}

	static HealthBarController Hearts(string name, Transform parent, int count)
	{
		// The field name hearths is used as it stands. Each heart is its own Image child.
		HealthBarController bar = Make(name, parent, 0, 0).AddComponent<HealthBarController>();
		bar.hearths = new Image[count];
		for (int i = 0; i < count; i++)
			bar.hearths[i] = Make("Heart" + i, bar.transform, 0, 0).AddComponent<Image>();
		return bar;
	}

	static AnimationClip[] ShowHide(string parameter, string shownEvent, string hiddenEvent)
	{
		// Both clips drive one parameter, set true for shown and false for hidden, and each lasts
		// 0.5 s. An event name, when given, fires at the clip's end.
		return new[] {
			shownEvent == null ? Clip(parameter, true, 0.5f, false) : Clip(parameter, true, 0.5f, false, 0.5f, shownEvent),
			hiddenEvent == null ? Clip(parameter, false, 0.5f, false) : Clip(parameter, false, 0.5f, false, 0.5f, hiddenEvent),
		};
	}

	static void BuildInterface(GameObject canvas, WorldManager world, PuzzleManager puzzle, AudioManager audio)
	{
		Transform ui = canvas.transform;

		// HUD
		GameObject stats = Panel("PlayerStats", ui);
		PlayerStatusManager status = stats.AddComponent<PlayerStatusManager>();
		status.ExpBarImage = Make("ExpBar", stats.transform, 0, 0).AddComponent<Image>();
		// Four bars of 8 hearts give 32 hearts on the HUD.
		status.HealthBar0 = Hearts("HealthBar0", stats.transform, 8);
		status.HealthBar1 = Hearts("HealthBar1", stats.transform, 8);
		status.HealthBar2 = Hearts("HealthBar2", stats.transform, 8);
		status.HealthBar3 = Hearts("HealthBar3", stats.transform, 8);
		status.SwordDurability = Durability("SwordDurability", stats.transform);
		status.ShieldDurability = Durability("ShieldDurability", stats.transform);
		status.OrbImage = new GameObject[4];
		for (int i = 0; i < 4; i++)
			status.OrbImage[i] = Make("Orb" + i, stats.transform, 0, 0, false);
		status.SelectionStar = Make("SelectionStar", stats.transform, 0, 0);
		status.dayLabel = Label("DayLabel", stats.transform);
		// The world gets HealthBar0's transform and the sword durability transform from the HUD
		// just built.
		world.health_bar = status.HealthBar0.transform;
		world.sword_and_shield = status.SwordDurability.transform;

		// Items and spells
		GameObject bottom = Panel("SpellsAndItems", ui);
		SpellsAndScrip spells = bottom.AddComponent<SpellsAndScrip>();
		spells.SpellAnimator = Animate(bottom,
			Clip("OpenContainer", null, 0.3f, false), Clip("CloseContainer", null, 0.3f, false, 0.3f, "HideSpells"),
			Clip("SpellActive", null, 0.3f, false), Clip("DeactivateSpell", null, 2.0f, false));
		spells.ItemAnimator = Animate(Make("ItemAnimator", bottom.transform, 0, 0),
			Clip("OpenContainer", null, 0.3f, false), Clip("CloseContainer", null, 0.3f, false));
		spells.SpellContainer = Make("SpellContainer", bottom.transform, 0, 0);
		Press(spells.SpellContainer, spells, "OnSpellContainerButtonClicked");
		spells.SpellContainerBorder = Make("SpellContainerBorder", bottom.transform, 0, 0);
		spells.SpellContainerBorder.AddComponent<Image>();
		spells.Spells = Make("Spells", bottom.transform, 0, 0, false);
		string[] spellNames = { "SpellFreeze", "SpellHaste", "SpellPhaseChange", "SpellResetBoard" };
		// The loop index is the click argument, so SpellFreeze sends 0, SpellHaste 1,
		// SpellPhaseChange 2 and SpellResetBoard 3.
		for (int i = 0; i < spellNames.Length; i++)
			Press(Make(spellNames[i], spells.Spells.transform, 0, 0), spells, "OnSpellButtonClicked", i);
		spells.SpellEnabledFreeze = Make("SpellEnabledFreeze", bottom.transform, 0, 0, false);
		spells.SpellEnabledFreeze.AddComponent<Image>();
		spells.SpellEnabledAccelerate = Make("SpellEnabledAccelerate", bottom.transform, 0, 0, false);
		spells.SpellEnabledAccelerate.AddComponent<Image>();
		world.spellContainer = spells.SpellContainer.transform;
		// The item panel and every item button in it start inactive, along with their usage marks.
		spells.rigtItems = Make("RightItems", bottom.transform, 0, 0, false);
		Transform items = spells.rigtItems.transform;
		spells.ItemDragon = Make("ItemDragon", items, 0, 0, false);
		Press(spells.ItemDragon, spells, "OnDragonButtonClicked");
		spells.ItemDragonUsage = Make("ItemDragonUsage", spells.ItemDragon.transform, 0, 0, false);
		spells.ItemBomb = Make("ItemBomb", items, 0, 0, false);
		Press(spells.ItemBomb, spells, "OnBombButtonClicked");
		spells.ItemBombUsage1 = Make("ItemBombUsage1", spells.ItemBomb.transform, 0, 0, false);
		spells.ItemBombUsage2 = Make("ItemBombUsage2", spells.ItemBomb.transform, 0, 0, false);
		spells.ItemBombUsage3 = Make("ItemBombUsage3", spells.ItemBomb.transform, 0, 0, false);
		spells.ItemSwordShield = Make("ItemSwordShield", items, 0, 0, false);
		Press(spells.ItemSwordShield, spells, "OnSwordShieldButtonClicked");
		spells.ItemSwordShieldUsage1 = Make("ItemSwordShieldUsage1", spells.ItemSwordShield.transform, 0, 0, false);
		spells.ItemSwordShieldUsage2 = Make("ItemSwordShieldUsage2", spells.ItemSwordShield.transform, 0, 0, false);
		spells.ItemSwordShieldUsage3 = Make("ItemSwordShieldUsage3", spells.ItemSwordShield.transform, 0, 0, false);
		spells.ItemPotion = Make("ItemPotion", items, 0, 0, false);
		Press(spells.ItemPotion, spells, "OnPottionButtonClicked");
		spells.ItemPotionUsage1 = Make("ItemPotionUsage1", spells.ItemPotion.transform, 0, 0, false);
		spells.ItemPotionUsage2 = Make("ItemPotionUsage2", spells.ItemPotion.transform, 0, 0, false);
		spells.ItemPotionUsage3 = Make("ItemPotionUsage3", spells.ItemPotion.transform, 0, 0, false);

		// Settings: the camera and the content with the controls slide in; the button that opens them stays.
		GameObject settingsGo = Panel("SettingsPanel", ui);
		SettingsPanel settings = settingsGo.AddComponent<SettingsPanel>();
		settings.myCamAnimator = Animate(Make("CameraRig", settingsGo.transform, 0, 0), ShowHide("isShown", null, null));
		settings.mySettinsAnimator = Animate(Make("SettingsContent", settingsGo.transform, 0, 0), ShowHide("isShown", null, null));
		Transform content = settings.mySettinsAnimator.transform;
		settings.music_slider_ = Make("MusicSlider", content, 0, 0).AddComponent<Slider>();
		// Each slider passes itself as the listener's argument. Host's slide command matches the
		// GameObject name, so MusicSlider and FxSlider are the names typed.
		settings.music_slider_.onValueChanged.AddPersistentListener(audio, "setMusicVolume", settings.music_slider_);
		settings.fx_slider_ = Make("FxSlider", content, 0, 0).AddComponent<Slider>();
		settings.fx_slider_.onValueChanged.AddPersistentListener(audio, "setFXVolume", settings.fx_slider_);
		Press(Make("SettingsButton", settingsGo.transform, 0, 0), settings, "toggleVisibleAnimator");
		Press(Make("MainMenuButton", content, 0, 0), settings, "goBackToMain");
		GameObject difficulty = Make("DifficultyToggle", content, 0, 0);
		// The difficulty toggle is wired to GameManager.toggleDifficulty only once the manager
		// exists, further down.
		Animator difficultyAnimator = Animate(difficulty, Clip("isEasy", true, 0.3f, false), Clip("isEasy", false, 0.3f, false));
		// The exit button calls an ExitGame component on its own object under the canvas.
		Press(Make("ExitButton", content, 0, 0), Make("ExitGame", ui, 0, 0).AddComponent<ExitGame>(), "OnExitButtonPressed");

		GameObject pauseGo = Panel("PausePanel", ui);
		PausePanel pause = pauseGo.AddComponent<PausePanel>();
		pause.settingsPanel = settings;
		pause.myAnimator = Animate(pauseGo, ShowHide("isPaused", null, null));
		// The pause button sits on the HUD panel rather than on the pause panel.
		Press(Make("PauseButton", stats.transform, 0, 0), pause, "togglePause");

		// Game over: the stats, continue and new game plus.
		GameObject overGo = Panel("GameOverPanel", ui);
		GameOverPanel over = overGo.AddComponent<GameOverPanel>();
		Animate(overGo, ShowHide("is_shown", "onShowAnimationEnded", "onHideInAnimationEneded"));
		// Every public Text field of GameOverPanel gets a label named after the field, starting at
		// "0".
		foreach (var field in typeof(GameOverPanel).GetFields())
			if (field.FieldType == typeof(Text))
				field.SetValue(over, Label(field.Name, overGo.transform, "0"));
		over.gameGrid = puzzle.gameObject;
		over.spellItemUI = bottom;
		over.topInfoUI = stats;
		over.settings = settingsGo;
		// Continue and New Game Plus are children of the inactive title, so they are hidden along
		// with it.
		over.title = Make("Title", overGo.transform, 0, 0, false);
		Press(Make("ContinueButton", over.title.transform, 0, 0), over, "continueGame");
		Press(Make("NewGamePlusButton", over.title.transform, 0, 0), over, "newGamePlus");

		// Main menu with its slot entries.
		GameObject menuGo = Panel("MainMenuPanel", ui);
		MainMenuPanel menu = menuGo.AddComponent<MainMenuPanel>();
		menu.myAnimator = Animate(menuGo, ShowHide("isShown", null, "OnLoadLevelEnd"));
		// The main menu starts shown.
		menu.myAnimator.SetBool("isShown", true);
		menu.slotsList = Make("SlotsList", menuGo.transform, 0, 0);
		menu.healthPerHealthbar = 80;
		menu.settingsPanel = settingsGo;
		menu.puzzleManager = puzzle.gameObject;
		menu.playerStats = stats;
		menu.spellsAndItems = bottom;
		menu.coverUp = Make("CoverUp", ui, 0, 0);

		// The new-game slot and the load-game slot are only templates, kept by the menu.
		GameObject newSlot = Make("NewGameSlot", null, 0, 0);
		NewGameSlot newEntry = newSlot.AddComponent<NewGameSlot>();
		Press(Make("NewGame", newSlot.transform, 0, 0), newEntry, "createGame");
		menu.newGameSlotPrefab = Template(newSlot);

		GameObject loadSlot = Make("LoadGameSlot", null, 0, 0);
		LoadGameSlot loadEntry = loadSlot.AddComponent<LoadGameSlot>();
		loadEntry.dayLabel = Label("DayLabel", loadSlot.transform);
		loadEntry.ngPlusIndicator = Make("NgPlusIndicator", loadSlot.transform, 0, 0, false);
		loadEntry.prestigeLabel = Label("PrestigeLabel", loadEntry.ngPlusIndicator.transform);
		// Load slots show 4 bars of 4 hearts each.
		loadEntry.HealthBar0 = Hearts("HealthBar0", loadSlot.transform, 4);
		loadEntry.HealthBar1 = Hearts("HealthBar1", loadSlot.transform, 4);
		loadEntry.HealthBar2 = Hearts("HealthBar2", loadSlot.transform, 4);
		loadEntry.HealthBar3 = Hearts("HealthBar3", loadSlot.transform, 4);
		Press(Make("LoadGame", loadSlot.transform, 0, 0), loadEntry, "loadGame");
		GameObject deleteGo = Make("DeletePanel", loadSlot.transform, 0, 0);
		DeleteConfirmationPanel delete = deleteGo.AddComponent<DeleteConfirmationPanel>();
		delete.normalIcon = Make("DeleteGame", deleteGo.transform, 0, 0);
		Button deleteButton = Press(delete.normalIcon, loadEntry, "deleteGame");
		// A second listener on the same button means one click on DeleteGame calls both
		// loadEntry.deleteGame and delete.startDeleteAction.
		deleteButton.onClick.AddPersistentListener(delete, "startDeleteAction");
		delete.confirmation = Make("Confirmation", deleteGo.transform, 0, 0, false);
		// ConfirmDelete calls the panel's own deleteGame, not the slot's.
		Press(Make("ConfirmDelete", delete.confirmation.transform, 0, 0), delete, "deleteGame");
		Press(Make("CancelDelete", delete.confirmation.transform, 0, 0), delete, "cancelDeleteGame");
		menu.loadGameSlotPrefab = Template(loadSlot);

		// Menu clouds that drift across.
		GameObject clouds = Make("Clouds", ui, 0, 0);
		MainMenuCloudManager cloudManager = clouds.AddComponent<MainMenuCloudManager>();
		cloudManager.clouds = new GameObject[3];
		cloudManager.clouds_c = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Clouds start at (-3, 6), (0, 5) and (3, 4). Each copy shares its cloud's spot, and
			// only the copies get a CloudBehaviour with their index.
			cloudManager.clouds[i] = Make("Cloud" + i, clouds.transform, -3 + 3 * i, 6 - i);
			cloudManager.clouds_c[i] = Make("CloudCopy" + i, clouds.transform, -3 + 3 * i, 6 - i);
			cloudManager.clouds_c[i].AddComponent<CloudBehaviour>().index = i;
		}

		// The game manager, with the settings button it locks and the fade objects of a death.
		GameObject managerGo = Make("GameManager", null, 0, 0);
		GameManager manager = managerGo.AddComponent<GameManager>();
		manager.saveOnQuit = true;
		manager.spellItem = spells;
		// This depends on the name "SettingsButton" given above. After a rename, Find returns null
		// and the GetComponent call throws.
		manager.settingsButton = settingsGo.transform.Find("SettingsButton").GetComponent<Button>();
		manager.difficultySliderAnimator = difficultyAnimator;
		Press(difficulty, manager, "toggleDifficulty");
		// The death fade starts inactive and is the one object shown on game over; the settings
		// panel is the one hidden.
		GameObject fade = Make("DeathFade", ui, 0, 0, false);
		fade.AddComponent<CanvasGroup>();
		manager.itemsToHideOnGameOver = new[] { settingsGo };
		manager.itemsToShowOnGameOver = new[] { fade };
	}

	static DurabilityController Durability(string name, Transform parent)
	{
		DurabilityController d = Make(name, parent, 0, 0).AddComponent<DurabilityController>();
		d.DurabilityBar = Make("Bar", d.transform, 0, 0).AddComponent<Image>();
		// Each durability bar gets three level images, Level0 to Level2.
		d.ItemEquiped = new Image[3];
		for (int i = 0; i < 3; i++)
			d.ItemEquiped[i] = Make("Level" + i, d.transform, 0, 0).AddComponent<Image>();
		return d;
	}
}
