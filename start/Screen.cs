// `show`: the screen as plain text, either the main menu or the game, with the press command beside
// every button it shows. Nothing here changes the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using LFG_50;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a plain-text picture of the current screen by reading live scene objects and game
/// singletons. Render picks the menu view or the game view through MenuShown, then adds open
/// panels, then any buttons not listed yet, then clouds and music. One Buttons instance is made per
/// Render and numbers every reachable button by object name in hierarchy order, the same order and
/// test ClickableButtons uses, so a printed "[press name N]" and a later click on name N reach the
/// same button while the scene stays unchanged. Each button is printed once: the first section
/// whose subtree holds it claims it, and Rest groups the leftovers by owning panel. Private fields
/// of game types are read through cached reflection handles.
/// </summary>
static class ScreenText
{
	/// <summary>
	/// Printed above the board; its letters and marks must stay in step with what Cell emits.
	/// </summary>
	public const string BoardLegend = "G grain, W wood, S stone, C clay, T cloth, M mana, . hole; lowercase = selected, * after = exploding, ~ after = blasted, ^ after = dragon look";

	/// <summary>
	/// Looked up once, when the class is first used. If a field name does not match, GetField
	/// yields null and the later GetValue calls on that handle throw.
	/// </summary>
	static readonly FieldInfo stateField_ = typeof(WorldEntity).GetField("current_state_", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
	static readonly FieldInfo storageRows_ = typeof(ResourceStorage).GetField("number_of_rows_", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo barValue_ = typeof(ProgressBar).GetField("current_value_", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo lockedField_ = typeof(SpellsAndScrip).GetField("locked", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo storageCols_ = typeof(ResourceStorage).GetField("number_of_cols_", BindingFlags.Instance | BindingFlags.NonPublic);

	// ---- the scene, in a stable order

	/// <summary>Every object of the scene, depth first: roots in the order they were made, children in order.</summary>
	public static List<GameObject> HierarchyOrder()
	{
		// Only parentless objects start a walk, and Collect then takes each one's whole subtree.
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject go in Engine.SceneObjects())
			if (go.transform.parent == null)
				Collect(go.transform, list);
		return list;
	}

	/// <summary>
	/// Pre-order walk: a parent is added before its children, and children follow sibling index. A
	/// root R with children A (holding B) and C gives R, A, B, C.
	/// </summary>
	static void Collect(Transform t, List<GameObject> list)
	{
		list.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++)
			Collect(t.GetChild(i), list);
	}

	/// <summary>Every live component of type T, active or not, in hierarchy order.</summary>
	public static List<T> InHierarchyOrder<T>() where T : Component
	{
		// Walks the whole scene on each call, and one Render makes several such calls (the Buttons
		// constructor, each Find, the projectile scan).
		List<T> found = new List<T>();
		foreach (GameObject go in HierarchyOrder())
			foreach (T c in go.GetComponents<T>())
				if (c)
					found.Add(c);
		return found;
	}

	/// <summary>The first T in the scene, preferring one that is active.</summary>
	static T Find<T>() where T : Component
	{
		// Returns the first active one at once. Otherwise it keeps the first inactive one seen and
		// returns that, or null when the scene has none.
		T inactive = null;
		foreach (T c in InHierarchyOrder<T>())
		{
			if (c.gameObject.activeInHierarchy)
				return c;
			if (!inactive)
				inactive = c;
		}
		return inactive;
	}

	/// <summary>A button or slider that a click reaches: active in the hierarchy, enabled, interactable, under no
	/// closed canvas group and on no panel slid out of view (one whose animator has isShown false: the closed
	/// settings panel, the main menu during a game).</summary>
	public static bool Reachable(Selectable control)
	{
		// Cheap checks on the control itself come before the walk up its parents.
		if (!control.gameObject.activeInHierarchy || !control.enabled || !control.interactable)
			return false;
		// The walk starts at the control itself, so a CanvasGroup or Animator on the control also
		// counts.
		for (Transform t = control.transform; t != null; t = t.parent)
		{
			// Only enabled groups matter; a disabled group with interactable off blocks nothing.
			foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
				if (g.enabled && !g.interactable)
					return false;
			Animator a = t.gameObject.GetComponent<Animator>();
			// Only animators that have an isShown entry are asked, so other animators up the chain
			// never hide a control.
			if (a && a.clips.Exists(c => c.parameter == "isShown") && !a.GetBool("isShown"))
				return false;
		}
		return true;
	}

	/// <summary>The clickable buttons on objects named name, in hierarchy order: `press name N` clicks the Nth.</summary>
	public static List<Button> ClickableButtons(string name)
	{
		// Same order and the same Reachable test as the Buttons constructor, which keeps the Nth
		// button here and the printed index N in step.
		List<Button> list = new List<Button>();
		foreach (Button b in InHierarchyOrder<Button>())
			if (b.gameObject.name == name && Reachable(b))
				list.Add(b);
		return list;
	}

	// ---- what is shown

	static bool Shown(GameObject go)
	{
		// False for null, destroyed, or inactive in the hierarchy (the object itself or any parent
		// switched off).
		return go && go.activeInHierarchy;
	}

	static bool Shown(Component c)
	{
		return c && c.gameObject.activeInHierarchy;
	}

	/// <summary>The game's singletons, or null once destroyed (their statics outlive them).</summary>
	static T Live<T>(T o) where T : UnityEngine.Object
	{
		// Unity's bool conversion is false for a destroyed object, so a stale static reference
		// turns into a real null and later checks such as Shown treat it as absent.
		return o ? o : null;
	}

	static GameManager Game { get { return Live(GameManager.Instance); } }
	static WorldManager World { get { return Live(WorldManager.Instance); } }
	static PuzzleManager Puzzle { get { return Live(PuzzleManager.Instance); } }
	static MainMenuPanel Menu { get { return Live(MainMenuPanel.instance); } }

	public static bool MenuShown()
	{
		MainMenuPanel menu = Menu;
		if (!Shown(menu))
			return false;
		// The menu counts as shown when its animator says isShown, or while coverUp is shown even
		// if the animator says hidden.
		bool animShown = menu.myAnimator && menu.myAnimator.GetBool("isShown");
		return animShown || Shown(menu.coverUp);
	}

	/// <summary>The board is on the screen once the main menu has slid away; the puzzle lays its grid out from column 0
	/// at the left and row 0 at the top, as the commands count them.</summary>
	public static bool BoardShown()
	{
		return Shown(Puzzle) && !MenuShown();
	}

	// ---- formatting

	public static string Num(float f)
	{
		// Always two decimals with a dot, whatever the machine's locale: 0.5 prints "0.50".
		return f.ToString("0.00", CultureInfo.InvariantCulture);
	}

	static string Quote(string s)
	{
		// Newlines become spaces so one text never breaks the one-line-per-entry layout; null
		// prints as empty quotes.
		return s == null ? "\"\"" : "\"" + s.Replace("\n", " ") + "\"";
	}

	static string Words(string name)
	{
		// "Music_Volume" becomes "Music Volume"; leading and trailing spaces are trimmed.
		return name.Replace('_', ' ').Trim();
	}

	// ---- buttons beside what shows them

	class Buttons
	{
		/// <summary>
		/// all_ keeps hierarchy order, command_ holds each button's press text, and printed_
		/// records what has been emitted so a button appears at most once per render.
		/// </summary>
		readonly List<Button> all_ = new List<Button>();
		readonly Dictionary<Button, string> command_ = new Dictionary<Button, string>();
		readonly HashSet<Button> printed_ = new HashSet<Button>();

		/// <summary>Numbers every reachable button by name, as `press` counts them.</summary>
		public Buttons()
		{
			Dictionary<string, int> counts = new Dictionary<string, int>();
			foreach (Button b in InHierarchyOrder<Button>())
				if (Reachable(b))
				{
					string name = b.gameObject.name;
					int n;
					// TryGetValue leaves n at 0 for a new name, so numbering starts at zero: the
					// first "OK" gets "[press OK 0]", the second "[press OK 1]".
					counts.TryGetValue(name, out n);
					counts[name] = n + 1;
					all_.Add(b);
					command_[b] = "[press " + name + " " + n + "]";
				}
		}

		/// <summary>The press commands of the clickable buttons in go's subtree, now printed.</summary>
		public string In(GameObject go)
		{
			// A null or destroyed root claims nothing and yields an empty string.
			if (!go)
				return "";
			List<string> found = new List<string>();
			foreach (Button b in all_)
				if (!printed_.Contains(b) && Under(b.transform, go.transform))
				{
					printed_.Add(b);
					found.Add(command_[b]);
				}
			return string.Join(" ", found);
		}

		/// <summary>The buttons not printed yet, one line per panel they belong to.</summary>
		public void Rest(List<string> lines)
		{
			// groups keeps owners in the order first met, giving a stable line order that does not
			// depend on dictionary enumeration.
			List<string> groups = new List<string>();
			Dictionary<string, List<string>> byGroup = new Dictionary<string, List<string>>();
			foreach (Button b in all_)
				if (!printed_.Contains(b))
				{
					string group = Owner(b.transform);
					if (!byGroup.ContainsKey(group))
					{
						groups.Add(group);
						byGroup[group] = new List<string>();
					}
					byGroup[group].Add(command_[b]);
				}
			// No "buttons:" header at all when every button was already claimed.
			if (groups.Count == 0)
				return;
			lines.Add("buttons:");
			foreach (string g in groups)
				lines.Add("  " + g + ": " + string.Join(" ", byGroup[g]));
		}

		static bool Under(Transform t, Transform root)
		{
			// True when root is t itself or any of its ancestors.
			for (; t != null; t = t.parent)
				if (t == root)
					return true;
			return false;
		}

		static string Owner(Transform t)
		{
			// Searches from the button itself upward; at each level a GameSlot is checked first,
			// then the panel types in this order. With no match, root ends on the topmost
			// transform, so the group is the scene root's name.
			Transform root = t;
			for (; t != null; t = t.parent)
			{
				GameObject go = t.gameObject;
				GameSlot slot = go.GetComponent<GameSlot>();
				if (slot)
					return "slot " + slot.slotNumber;
				if (go.GetComponent<MainMenuPanel>())
					return "main menu";
				if (go.GetComponent<SettingsPanel>())
					return "settings";
				if (go.GetComponent<PausePanel>())
					return "pause";
				if (go.GetComponent<GameOverPanel>())
					return "game over";
				if (go.GetComponent<SpellsAndScrip>())
					return "spells and items";
				if (go.GetComponent<PlayerStatusManager>())
					return "hud";
				root = t;
			}
			return root.gameObject.name;
		}
	}

	// ---- the screen

	public static string Render()
	{
		// Section order matters for buttons: slots, HUD and items claim theirs first, panels next,
		// and Rest lists only what is left.
		List<string> lines = new List<string>();
		bool menu = MenuShown();
		Buttons buttons = new Buttons();
		if (menu)
			RenderMenu(lines, buttons);
		else
			RenderGame(lines, buttons);
		RenderPanels(lines, buttons, menu);
		buttons.Rest(lines);
		lines.Add("clouds at x: " + Clouds());
		lines.Add("music: " + Music());
		return string.Join("\n", lines);
	}

	static string Press(Buttons buttons, GameObject go)
	{
		string s = buttons.In(go);
		// The two-space prefix is added only when there is something to print, so lines without
		// buttons end cleanly.
		return s.Length > 0 ? "  " + s : "";
	}

	// ---- main menu

	static void RenderMenu(List<string> lines, Buttons buttons)
	{
		lines.Add("main menu");
		MainMenuPanel menu = Menu;
		List<GameSlot> slots = new List<GameSlot>();
		// Inactive slots are left out.
		foreach (GameSlot s in menu.slotsList.GetComponentsInChildren<GameSlot>())
			if (s && s.gameObject.activeInHierarchy)
				slots.Add(s);
		List<GameSlot> ordered = new List<GameSlot>(slots);
		// List.Sort is not stable, so equal slot numbers are broken by their child order
		// explicitly, keeping them in hierarchy order.
		ordered.Sort((a, b) => a.slotNumber != b.slotNumber ? a.slotNumber.CompareTo(b.slotNumber) : slots.IndexOf(a).CompareTo(slots.IndexOf(b)));
		if (ordered.Count == 0)
			lines.Add("  no slots");
		foreach (GameSlot slot in ordered)
			lines.Add("  " + SlotLine(slot) + Press(buttons, slot.gameObject));
	}

	static string SlotLine(GameSlot slot)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("slot ").Append(slot.slotNumber).Append(": ");
		LoadGameSlot load = slot as LoadGameSlot;
		// The cast yields null for other slot kinds; those that are neither load nor new slots
		// print their runtime type name.
		sb.Append(load ? "saved game" : slot is NewGameSlot ? "new game" : slot.GetType().Name);
		List<string> texts = new List<string>();
		// Every enabled, non-empty Text under the slot, quoted, in child order.
		foreach (Text t in slot.GetComponentsInChildren<Text>())
			if (t && t.enabled && !string.IsNullOrEmpty(t.text))
				texts.Add(Quote(t.text));
		if (texts.Count > 0)
			sb.Append("  ").Append(string.Join(" ", texts));
		if (load)
		{
			// The prestige label's text is printed only while the NG+ indicator is shown.
			sb.Append("  ").Append(Shown(load.ngPlusIndicator) ? "NG+ " + load.prestigeLabel.text : "no NG+");
			sb.Append("  health bars: ").Append(Hearts(load.HealthBar0, load.HealthBar1, load.HealthBar2, load.HealthBar3));
		}
		// One note per open confirmation found under the slot.
		foreach (DeleteConfirmationPanel d in slot.GetComponentsInChildren<DeleteConfirmationPanel>())
			if (Shown(d.confirmation))
				sb.Append("  delete confirmation open");
		return sb.ToString();
	}

	/// <summary>The heart bars' fills: the bar of the most health, then the three of the health now.</summary>
	static string Hearts(HealthBarController max, HealthBarController now1, HealthBarController now2, HealthBarController now3)
	{
		// For example "max 1.00, now 0.75 0.00 0.00".
		return "max " + Num(max.fillAmount) + ", now " + Num(now1.fillAmount) + " " + Num(now2.fillAmount) + " " + Num(now3.fillAmount);
	}

	// ---- the game

	static void RenderGame(List<string> lines, Buttons buttons)
	{
		// The HUD and items sections claim their buttons here, before RenderPanels runs.
		RenderPhase(lines);
		RenderBoard(lines);
		RenderHud(lines, buttons);
		RenderInventory(lines);
		RenderItems(lines, buttons);
		RenderBuildings(lines);
		RenderStorage(lines);
		RenderHero(lines);
		RenderEntities(lines);
		RenderProjectiles(lines);
	}

	static void RenderPhase(List<string> lines)
	{
		GameManager gm = Game;
		WorldManager wm = World;
		StringBuilder sb = new StringBuilder("game: day ");
		sb.Append(gm.day_number_);
		sb.Append(", ").Append(wm.isDay() ? "day" : "night");
		if (wm.on_transition_)
			sb.Append(" (changing)");
		// Step out of the maximum for the current cycle type, for example "sun 3/12".
		sb.Append(", sun ").Append(wm.celestial_position_ + "/" + wm.getMaxSteps(wm.isDay() ? WorldManager.DayCycleType.Day : WorldManager.DayCycleType.Night));
		if (wm.isDragonActive())
			sb.Append(", dragon");
		if (gm.casualMode_)
			sb.Append(", casual");
		// Read from the celestial object's own animator and position rather than from isDay.
		sb.Append("  (" + (wm.celestial_.GetComponent<Animator>().GetBool("is_day") ? "sun" : "moon") + " at " + Num(wm.celestial_.transform.position.x) + " " + Num(wm.celestial_.transform.position.y) + ")");
		lines.Add(sb.ToString());
	}

	static void RenderBoard(List<string> lines)
	{
		if (!BoardShown())
		{
			lines.Add("board: not shown");
			return;
		}
		PuzzleManager pm = Puzzle;
		lines.Add("board (" + BoardLegend + "):");
		StringBuilder head = new StringBuilder("    ");
		// Column labels wrap at ten, so column 12 shows as 2; each is followed by a space to line
		// up with the two-character cells.
		for (int c = 0; c < pm.grid_columns_; c++)
			head.Append(c % 10).Append(' ');
		lines.Add(head.ToString().TrimEnd());
		for (int r = 0; r < pm.grid_rows_; r++)
		{
			StringBuilder sb = new StringBuilder();
			// Row number right-aligned in two places plus two spaces, matching the four-space
			// header indent.
			sb.Append(r.ToString(CultureInfo.InvariantCulture).PadLeft(2)).Append("  ");
			for (int c = 0; c < pm.grid_columns_; c++)
				sb.Append(Cell(pm.getTileItem(c, r)));
			// TrimEnd drops the blank mark of the last cell.
			lines.Add(sb.ToString().TrimEnd());
		}
		lines.Add("tiles: " + Look(pm));
	}

	/// <summary>The look the tiles wear, told by their backgrounds: day, night, or both while they flip.</summary>
	static string Look(PuzzleManager pm)
	{
		int day = 0, night = 0;
		for (int r = 0; r < pm.grid_rows_; r++)
			for (int c = 0; c < pm.grid_columns_; c++)
			{
				Item item = pm.getTileItem(c, r);
				// Tiles without a background sprite are not counted; any sprite outside
				// backgrounds_night counts as day. If no tile has a sprite, the result is "day
				// look".
				if (item.background_.sprite)
				{
					if (Array.IndexOf(item.backgrounds_night, item.background_.sprite) >= 0)
						night++;
					else
						day++;
				}
			}
		return night == 0 ? "day look" : day == 0 ? "night look" : day + " in day look, " + night + " in night look";
	}

	static string Cell(Item item)
	{
		char letter;
		switch (item.getResource())
		{
			case Resource.ResourceType.Grain: letter = 'G'; break;
			case Resource.ResourceType.Wood: letter = 'W'; break;
			case Resource.ResourceType.Stone: letter = 'S'; break;
			case Resource.ResourceType.Clay: letter = 'C'; break;
			case Resource.ResourceType.Cloth: letter = 'T'; break;
			case Resource.ResourceType.Mana: letter = 'M'; break;
			case Resource.ResourceType.Hole: letter = '.'; break;
			// A resource type with no letter prints as '?'.
			default: letter = '?'; break;
		}
		// A selected tile's letter drops to lowercase: 'W' becomes 'w'.
		if (Shown(item.selected_frame_))
			letter = char.ToLowerInvariant(letter);
		char mark = ' ';
		Resource resource = ResourceFactory.Instance.getResource(item.getResource());
		// Only one mark per cell, by priority: exploding, then blasted, then dragon look. The
		// dragon check is skipped when the factory returns no resource. A selected, exploding wood
		// tile prints "w*".
		if (item.current_effect_ == Item.Effect.Explode)
			mark = '*';
		else if (item.current_effect_ == Item.Effect.Remove || item.current_effect_ == Item.Effect.Remove2)
			mark = '~';
		else if (resource && item.sprite_.sprite == resource.getDragonSprite())
			mark = '^';
		return letter.ToString() + mark;
	}

	static void RenderHud(List<string> lines, Buttons buttons)
	{
		// Prefers an active HUD over an inactive one.
		PlayerStatusManager hud = Find<PlayerStatusManager>();
		if (!Shown(hud))
		{
			lines.Add("hud: not shown");
			return;
		}
		GameManager gm = Game;
		Dude dude = World.dude_;
		StringBuilder sb = new StringBuilder("hud: health ");
		sb.Append(gm.health_ + "/" + gm.maxHealth());
		sb.Append(" (hearts ").Append(Hearts(hud.HealthBar0, hud.HealthBar1, hud.HealthBar2, hud.HealthBar3)).Append(')');
		sb.Append("  level ").Append(gm.level_);
		sb.Append("  exp ").Append(gm.xp_).Append(" (bar ").Append(Num(hud.ExpBarImage.fillAmount)).Append(')');
		lines.Add(sb.ToString());
		sb = new StringBuilder("     ");
		// Values come from the hero's current sword and shield against GameManager's maxima,
		// alongside the HUD bar.
		sb.Append(Durability("sword", hud.SwordDurability, dude.current_sword_, gm.maxSword()));
		sb.Append("  ").Append(Durability("shield", hud.ShieldDurability, dude.current_shield_, gm.maxShield()));
		List<string> orbs = new List<string>();
		// Orbs are numbered from 1 in array order: with orbs 0 and 2 shown it prints "gem orb 1
		// 3".
		for (int i = 0; i < hud.OrbImage.Length; i++)
			if (Shown(hud.OrbImage[i]))
				orbs.Add((i + 1).ToString());
		sb.Append("  ").Append(orbs.Count == 0 ? "no gem orb" : "gem orb " + string.Join(" ", orbs));
		sb.Append("  ").Append(Shown(hud.dayLabel) ? "day label " + Quote(hud.dayLabel.text) + " (alpha " + Num(hud.dayLabel.color.a) + ")" : "no day label");
		if (Shown(hud.SelectionStar))
			sb.Append("  selection star");
		lines.Add(sb.ToString() + Press(buttons, hud.gameObject));
	}

	static string Durability(string name, DurabilityController bar, int value, int max)
	{
		if (!Shown(bar))
			return name + " " + value + "/" + max + " (bar hidden)";
		return name + " " + value + "/" + max + " (bar " + Num(bar.DurabilityBar.fillAmount) + ", look " + bar.itemLevel + ")";
	}

	static void RenderInventory(List<string> lines)
	{
		Inventory inv = Game.inventory_;
		lines.Add("inventory: bombs " + inv.bombs_ + ", health potions " + inv.health_potions_ + ", armor packs " + inv.armor_packs_
			+ ", dragon stones " + inv.dragon_stone_ + ", mana " + inv.mana_ + "/" + Game.maxMana() + ", gems " + inv.gems_);
	}

	static void RenderItems(List<string> lines, Buttons buttons)
	{
		// Live turns a destroyed instance behind the static into null, so Shown reports it as not
		// shown.
		SpellsAndScrip ui = Live(SpellsAndScrip.Instance);
		if (!Shown(ui))
		{
			lines.Add("items and spells: not shown");
			return;
		}
		List<string> items = new List<string>();
		// Each entry appears only when its item object is shown, counting visible usage markers: a
		// bomb with two of three markers shown prints "bomb 2/3".
		ItemEntry(items, buttons, "bomb", ui.ItemBomb, ui.ItemBombUsage1, ui.ItemBombUsage2, ui.ItemBombUsage3);
		ItemEntry(items, buttons, "armor pack", ui.ItemSwordShield, ui.ItemSwordShieldUsage1, ui.ItemSwordShieldUsage2, ui.ItemSwordShieldUsage3);
		ItemEntry(items, buttons, "potion", ui.ItemPotion, ui.ItemPotionUsage1, ui.ItemPotionUsage2, ui.ItemPotionUsage3);
		ItemEntry(items, buttons, "dragon stone", ui.ItemDragon, ui.ItemDragonUsage);
		lines.Add("items: " + (items.Count == 0 ? "none shown" : string.Join(", ", items)));
		// The pattern matches only a boxed true, so false or a null value adds nothing.
		if (lockedField_.GetValue(ui) is true)
			lines.Add("locked: item and spell buttons");
		List<string> spells = new List<string>();
		// Each part claims its buttons in this order, so if these objects nest, the earlier one
		// lists the shared buttons.
		if (Shown(ui.SpellContainerBorder))
			spells.Add("tower border" + Press(buttons, ui.SpellContainerBorder));
		if (Shown(ui.SpellContainer))
			spells.Add("spell container" + Press(buttons, ui.SpellContainer));
		if (Shown(ui.Spells))
		{
			string press = Press(buttons, ui.Spells);
			// The spell list says so explicitly when it has no button of its own.
			spells.Add("spell list" + (press.Length > 0 ? press : "  (no button)"));
		}
		if (Shown(ui.SpellEnabledFreeze))
			spells.Add("freeze on");
		if (Shown(ui.SpellEnabledAccelerate))
			spells.Add("haste on");
		lines.Add("spells: " + (spells.Count == 0 ? "none shown" : string.Join(", ", spells)));
	}

	static void ItemEntry(List<string> items, Buttons buttons, string name, GameObject item, params GameObject[] uses)
	{
		if (!Shown(item))
			return;
		int shown = 0;
		foreach (GameObject u in uses)
			if (Shown(u))
				shown++;
		Button b = item.GetComponent<Button>();
		// "(button off)" appears only for an item that has a Button failing Reachable; an item
		// without a Button gets no note.
		string state = b && !Reachable(b) ? " (button off)" : "";
		items.Add(name + " " + shown + "/" + uses.Length + state + Press(buttons, item));
	}

	static void RenderBuildings(List<string> lines)
	{
		WorldManager wm = World;
		lines.Add("buildings:");
		foreach (Building b in wm.building_collection_)
			lines.Add("  " + BuildingLine(wm, b));
	}

	static string BuildingLine(WorldManager wm, Building b)
	{
		StringBuilder sb = new StringBuilder();
		// The type name is padded to ten characters so later fields line up.
		sb.Append(b.type_.ToString().PadRight(10));
		int max = b.levels_ == null ? 0 : b.levels_.Length;
		// A negative current level means not built. The top level is the level count minus one, so
		// three levels give "top level 2"; with no levels array it prints -1.
		sb.Append(b.current_level_ < 0 ? " not built" : " level " + b.current_level_).Append(" (top level " + (max - 1) + ")");
		BuildingLevel next = b.getNextLevel();
		if (next == null)
			sb.Append("  complete");
		else
		{
			if (Ready(b, next))
				sb.Append("  ready to raise");
			List<string> needs = new List<string>();
			// A null cost list is treated as empty and prints "next needs nothing".
			BuildingLevel_Cost[] cost = next.cost_ ?? new BuildingLevel_Cost[0];
			BuildingLevel_Cost[] left = next.current_resources_;
			for (int i = 0; i < cost.Length; i++)
			{
				// Before the remaining list is filled, the full cost is shown as remaining: Wood
				// costing 10 prints "Wood 10/10".
				int remaining = left != null && left.Length > 0 ? RemainingOf(left, cost[i].resource_type_) : cost[i].amount_;
				needs.Add(cost[i].resource_type_ + " " + remaining + "/" + cost[i].amount_);
			}
			sb.Append("  next needs ").Append(needs.Count == 0 ? "nothing" : string.Join(", ", needs));
		}
		sb.Append(Bars(b));
		sb.Append(Art(b));
		if (wm.prioritized_building_ == b)
			sb.Append(Shown(wm.star_pivot_) ? "  star" : "  priority");
		if (!b.gameObject.activeInHierarchy)
			sb.Append("  (not shown)");
		return sb.ToString();
	}

	/// <summary>The cost bars, when shown: what each bar holds of its level's cost.</summary>
	static string Bars(Building b)
	{
		// Nothing is appended while the pivot is hidden or disabled.
		if (!Shown(b.pivot_) || !b.pivot_.isEnabled())
			return "";
		List<string> bars = new List<string>();
		foreach (ProgressBar bar in b.pivot_.progress_bars_)
			if (Shown(bar))
				bars.Add(barValue_.GetValue(bar) + "/" + bar.steps_);
		return "  cost bars " + string.Join(" ", bars);
	}

	/// <summary>The art shown, top sprite first: each active day or night sprite that is not see-through, with its alpha, shade and scale while they change.</summary>
	static string Art(Building b)
	{
		DayNight_Art_Toggle toggle = b.GetComponent<DayNight_Art_Toggle>();
		List<string> shown = new List<string>();
		// Higher sortingOrder is drawn on top; on a tie the day sprite is listed first.
		bool nightOnTop = toggle.night_sprite.sortingOrder > toggle.day_sprite.sortingOrder;
		foreach (SpriteRenderer r in nightOnTop ? new[] { toggle.night_sprite, toggle.day_sprite } : new[] { toggle.day_sprite, toggle.night_sprite })
		{
			// Renderer alpha, capped at 1, times material alpha: 0.8 and 0.5 give "alpha 0.40".
			float alpha = Mathf.Min(r.color.a, 1) * r.material.color.a;
			if (!Shown(r) || !r.sprite || alpha <= 0)
				continue;
			string s = r.sprite.name;
			if (alpha < 1)
				s += " alpha " + Num(alpha);
			// The shade is read from the red channel of the material color only.
			if (r.material.color.r < 1)
				s += " shade " + Num(r.material.color.r);
			if (r.transform.localScale.x != 1)
				s += " scale " + Num(r.transform.localScale.x);
			shown.Add(s);
		}
		return "  art " + (shown.Count == 0 ? "none" : string.Join(" over ", shown));
	}

	/// <summary>Whether the hero may raise it now; the base check is asked only once the level's remaining costs exist, since asking first fills them in.</summary>
	static bool Ready(Building b, BuildingLevel next)
	{
		if (b is Home || b is Tower)
			return b.readyToUpgrade();
		// A level with costs but no remaining list yet gives false without asking the building; a
		// level with no cost goes straight to readyToUpgrade.
		if (next.cost_ != null && next.cost_.Length > 0 && (next.current_resources_ == null || next.current_resources_.Length == 0))
			return false;
		return b.readyToUpgrade();
	}

	static int RemainingOf(BuildingLevel_Cost[] left, Resource.ResourceType type)
	{
		// First entry of the type wins; a type not in the list counts as 0 remaining.
		foreach (BuildingLevel_Cost c in left)
			if (c.resource_type_ == type)
				return c.amount_;
		return 0;
	}

	static void RenderStorage(List<string> lines)
	{
		ResourceStorage storage = World.storage_;
		if (!Shown(storage))
		{
			lines.Add("storage: not shown");
			return;
		}
		// Rows by columns from private fields, for example "3x4".
		string size = storageRows_.GetValue(storage) + "x" + storageCols_.GetValue(storage);
		List<string> blocks = new List<string>();
		foreach (Block block in storage.block_storage_)
			if (block)
				blocks.Add(block.resource_type_ + " " + block.current_quantity_ + "/" + Constants.kBlock_Max_Space);
		lines.Add("storage " + size + (storage.loaded_ ? "" : " (not open)") + ": " + (blocks.Count == 0 ? "empty" : string.Join(", ", blocks)));
	}

	static string State(WorldEntity e)
	{
		return stateField_.GetValue(e).ToString();
	}

	static string ActionOf(WorldEntity e)
	{
		return e.current_AI_Activity_ ? e.current_AI_Activity_.GetType().Name : "none";
	}

	static string Anim(WorldEntity e)
	{
		Animator a = e.GetComponent<Animator>();
		if (!a)
			return "";
		// "-" stands for an empty state. Speed 1 adds nothing, 0 adds "(frozen)", and any other
		// speed prints, for example, "(speed 0.50)".
		string state = string.IsNullOrEmpty(a.state) ? "-" : a.state;
		return "  anim " + state + (a.speed == 0 ? " (frozen)" : a.speed != 1 ? " (speed " + Num(a.speed) + ")" : "");
	}

	static void RenderHero(List<string> lines)
	{
		Dude dude = World.dude_;
		if (!Shown(dude))
		{
			lines.Add("hero: not shown");
			return;
		}
		GameManager gm = Game;
		StringBuilder sb = new StringBuilder("hero: x ");
		sb.Append(Num(dude.transform.position.x));
		// Health comes from GameManager, the same source the HUD line uses.
		sb.Append("  health ").Append(gm.health_ + "/" + gm.maxHealth());
		sb.Append("  state ").Append(State(dude));
		sb.Append("  action ").Append(ActionOf(dude));
		sb.Append(Anim(dude));
		if (dude.gone_)
			sb.Append("  gone");
		if (Shown(dude.levelUp))
			sb.Append("  LEVEL UP");
		lines.Add(sb.ToString());
	}

	static void RenderEntities(List<string> lines)
	{
		WorldManager wm = World;
		List<string> found = new List<string>();
		// A null list, or one holding only the hero and destroyed entries, prints "entities:
		// none"; the hero is left to RenderHero.
		if (wm.entities_ != null)
			foreach (WorldEntity e in wm.entities_)
				if (e && !(e is Dude))
					found.Add("  " + EntityLine(e));
		if (found.Count == 0)
		{
			lines.Add("entities: none");
			return;
		}
		lines.Add("entities:");
		lines.AddRange(found);
	}

	static string EntityLine(WorldEntity e)
	{
		StringBuilder sb = new StringBuilder();
		// Chests print as "Chest"; other entities by their runtime type name.
		sb.Append(e is TreasureChest ? "Chest" : e.GetType().Name);
		sb.Append("  x ").Append(Num(e.transform.position.x));
		Monster m = e as Monster;
		if (m)
			sb.Append("  hp ").Append(e.hp).Append('/').Append(m.getMaxHealth());
		TreasureChest chest = e as TreasureChest;
		if (chest)
			sb.Append(chest.opened_ ? "  opened" : "  closed");
		sb.Append("  state ").Append(State(e));
		sb.Append("  action ").Append(ActionOf(e));
		sb.Append(Anim(e));
		if (m && !m.hostile_)
			sb.Append("  not hostile");
		if (e.hidden_)
			sb.Append("  hidden");
		if (e.gone_)
			sb.Append("  gone");
		// Inactive entities are still listed, just marked.
		if (!e.gameObject.activeInHierarchy)
			sb.Append("  (not shown)");
		return sb.ToString();
	}

	/// <summary>Arrows, fire and magic bolts in flight (the dragon's fireball shows its fire): the visual the projectile shows, and its x.</summary>
	static void RenderProjectiles(List<string> lines)
	{
		List<string> found = new List<string>();
		foreach (Projectile p in InHierarchyOrder<Projectile>())
			if (Shown(p))
				foreach (Transform look in p.transform)
					if (look.gameObject.activeSelf)
						found.Add(look.name + " x " + Num(p.transform.position.x));
		if (found.Count > 0)
			lines.Add("projectiles: " + string.Join(", ", found));
	}

	// ---- panels and music

	static void RenderPanels(List<string> lines, Buttons buttons, bool menu)
	{
		List<string> open = new List<string>();
		SettingsPanel settings = Find<SettingsPanel>();
		// Settings count as open only while the animator says isShown, not merely while the object
		// is active.
		if (Shown(settings) && settings.mySettinsAnimator && settings.mySettinsAnimator.GetBool("isShown"))
		{
			List<string> sliders = new List<string>();
			foreach (Slider s in settings.GetComponentsInChildren<Slider>())
				if (s.enabled)
					sliders.Add(Words(s.gameObject.name) + " " + Num(s.value) + (Reachable(s) ? " [slide " + s.gameObject.name + " VALUE]" : ""));
			open.Add("settings open" + (sliders.Count > 0 ? ": " + string.Join(", ", sliders) : "") + Press(buttons, settings.gameObject));
		}
		PausePanel pause = Find<PausePanel>();
		// Pause is reported from isPaused even when its panel is not shown; its buttons are listed
		// only when it is shown.
		if (pause && pause.isPaused)
			open.Add("paused" + (Shown(pause) ? Press(buttons, pause.gameObject) : ""));
		GameOverPanel over = Find<GameOverPanel>();
		if (Shown(over))
		{
			Animator a = over.GetComponent<Animator>();
			// This panel's animator flag is is_shown, with an underscore.
			if (a && a.GetBool("is_shown"))
				open.Add(GameOverLine(over) + Press(buttons, over.gameObject));
		}
		GameManager gm = Game;
		// Only outside the menu, and only the first shown object is reported, with its CanvasGroup
		// alpha.
		if (!menu && gm && gm.itemsToShowOnGameOver != null)
			foreach (GameObject go in gm.itemsToShowOnGameOver)
				if (Shown(go))
				{
					open.Add("fade to black (alpha " + Num(go.GetComponent<CanvasGroup>().alpha) + ")");
					break;
				}
		if (open.Count == 0)
			return;
		lines.Add("panels:");
		foreach (string p in open)
			lines.Add("  " + p);
	}

	static string GameOverLine(GameOverPanel over)
	{
		List<string> stats = new List<string>();
		// Public Text fields named value_ something give one stat each, labelled from the rest of
		// the name: "value_days_survived" becomes "days survived". The order is whatever GetFields
		// returns, which .NET does not promise to be declaration order.
		foreach (FieldInfo f in typeof(GameOverPanel).GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (f.FieldType == typeof(Text) && f.Name.StartsWith("value_", StringComparison.Ordinal))
			{
				Text t = f.GetValue(over) as Text;
				stats.Add(Words(f.Name.Substring(6)) + " " + t.text);
			}
		return "game over" + (Shown(over.title) ? " (title shown)" : "") + ": " + string.Join(", ", stats);
	}

	static string Music()
	{
		AudioSource music = AudioManager.Instance.music_channel_;
		// "none" when nothing plays or no clip is set; a looping clip is marked.
		if (!music.isPlaying || !music.clip)
			return "none";
		return music.clip.name + (music.loop ? " (loop)" : "");
	}

	static string Clouds()
	{
		// Clouds are listed only while the cloud manager is alive, by each shown cloud's x;
		// otherwise "none".
		MainMenuCloudManager manager = Live(MainMenuCloudManager.Instance);
		List<string> xs = new List<string>();
		if (manager)
			foreach (GameObject cloud in manager.clouds)
				if (Shown(cloud))
					xs.Add(Num(cloud.transform.position.x));
		return xs.Count == 0 ? "none" : string.Join(" ", xs);
	}
}
