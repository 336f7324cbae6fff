/*
 * Drives the 8×8 match board both through the host and through PuzzleManager directly. Board and
 * Set paint tiles from letters. Call reaches PuzzleManager's non-public methods by reflection, so
 * tests can run combo detection, move search and cascade completion without input. Tiles cuts the
 * board rows out of the show output. Random.InitState seeds the refill wherever an exact board
 * afterwards is checked.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Swaps, combos, rewards, cascades and special tiles.</summary>
public class PuzzleTests
{
	// No run and no move anywhere; each test changes a few tiles of it.
	const string Plain = "GWSGWSGW/WSGWSGWS/SGWSGWSG/GWSGWSGW/WSGWSGWS/SGWSGWSG/GWSGWSGW/WSGWSGWS";

	static PuzzleManager Pm { get { return PuzzleManager.Instance; } }

	/// <summary>Sets the board from rows of letters (G W S C T M), row 0 first, then changes single tiles ("col row letter").</summary>
	static void Board(string rows, params string[] tiles)
	{
		// Rows are split on '/', and all 8 rows of 8 letters must be present, row 0 first.
		string[] r = rows.Split('/');
		for (int y = 0; y < 8; y++)
			for (int x = 0; x < 8; x++)
				Pm.getTileItem(x, y).setResource(Type(r[y][x]), true);
		Set(tiles);
	}

	/// <summary>Changes single tiles ("col row letter").</summary>
	static void Set(params string[] tiles)
	{
		// Each entry is "col row letter", read from characters 0, 2 and 4, so column and row are
		// single digits.
		foreach (string t in tiles)
			Pm.getTileItem(t[0] - '0', t[2] - '0').setResource(Type(t[4]), true);
	}

	static Resource.ResourceType Type(char c)
	{
		// The letter's index in "GWSCTM" is cast to ResourceType, so this order must follow the
		// enum. An unknown letter gives -1.
		return (Resource.ResourceType)"GWSCTM".IndexOf(c);
	}

	static object Call(string method, params object[] args)
	{
		// Only non-public instance methods are found. A wrong name makes GetMethod return null,
		// and the Invoke then throws.
		return typeof(PuzzleManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Pm, args);
	}

	static List<Combo> Combos() { return (List<Combo>)Call("checkCombos"); }

	/// <summary>The board rows as `show` prints them.</summary>
	static string Tiles(Host host)
	{
		string shown = host.Run("show");
		// Cuts from the row-0 line up to the hud line, which relies on show printing the board
		// before the hud.
		int start = shown.IndexOf("\n 0  ");
		return shown.Substring(start, shown.IndexOf("\nhud:") - start);
	}

	/// <summary>A game whose Home stands, so storage takes resources.</summary>
	static Host Village(string name)
	{
		Host host = Play.NewGame(name);
		host.Run("wait 14");
		return host;
	}

	[Fact]
	public void TapSelectsAndAFarTapOrASecondTapOnTheSameTileOnlyDeselects()
	{
		Host host = Play.NewGame("puzzle-tap");
		Board(Plain, "0 0 S");
		// The selected tile prints in lower case, here the w at (1,0).
		host.Run("tap 1 0");
		Assert.Contains(" 0  S w S G", host.Run("show"));
		// A far tap clears the selection. Two taps on (1,1) select it and then clear it, so no
		// swap happens.
		host.Run("tap 6 6");
		host.Run("tap 1 1");
		host.Run("tap 1 1");
		Assert.Contains(" 0  S W S G W S G W\n 1  W S G W", Tiles(host));
	}

	[Fact]
	public void DragSwapsAndAMissSlidesBackWhileInputStaysLocked()
	{
		Host host = Play.NewGame("puzzle-drag");
		Board(Plain, "0 0 S");
		// Dragging the S at (1,1) up completes S S S in row 0.
		host.Run("drag 1 1 1 0");
		Assert.Contains(" 0  S S S G", Tiles(host));
		host.Run("wait 3");

		Board(Plain);
		// Swapping the G and W at (3,3) and (4,3) makes no run. The swap shows, a tap during the
		// slide back is ignored, and after a second the row is restored and input unlocked.
		host.Run("tap 3 3");
		host.Run("tap 4 3");
		Assert.Contains(" 3  G W S W G S G W", Tiles(host));
		host.Run("tap 0 0");
		host.Run("wait 1");
		string shown = Tiles(host);
		Assert.Contains(" 0  G W S G", shown);
		Assert.Contains(" 3  G W S G W S G W", shown);
		Assert.False(Pm.puzzle_input_handler.isLocked());

		// While the world is in transition, taps do not swap.
		WorldManager.Instance.on_transition_ = true;
		host.Run("tap 1 0");
		host.Run("tap 1 1");
		Assert.Contains(" 0  G W S G W S G W\n 1  W S G", Tiles(host));
	}

	[Fact]
	public void ATouchThatBeginsOffTheBoardSelectsNoTileItSlidesOnto()
	{
		Host host = Play.NewGame("puzzle-offboard");
		Board(Plain, "0 0 S");
		host.Run("tap 1 0");
		Vector2 tile = Camera.main.WorldToScreenPoint(Pm.getTileItem(1, 1).GetComponent<BoxCollider2D>().bounds.center);
		// Screen.height - 1 is the top pixel row, off the board. The touch then moves onto (1,1)
		// and ends there, yet the (1,0) selection stays and nothing swaps.
		Touch(new Vector2(tile.x, Screen.height - 1), TouchPhase.Began);
		Touch(tile, TouchPhase.Moved);
		Touch(tile, TouchPhase.Ended);
		host.Run("wait 1");
		Assert.Contains(" 0  S w S G W S G W\n 1  W S G", Tiles(host));
	}

	/// <summary>One frame with one touch, as the host makes them.</summary>
	static void Touch(Vector2 at, TouchPhase phase)
	{
		// Sets the touch, steps one frame, then clears the touches so none carry into the next
		// frame.
		Input.SetTouches(new Touch { position = at, phase = phase });
		Engine.Step(Host.FrameTime);
		Input.SetTouches();
	}

	[Fact]
	public void AnAdjacentTapSwapsAndTheMatchTurnsToHolesPaysAndRefills()
	{
		Host host = Village("puzzle-match");
		Board(Plain, "0 0 S");
		Random.InitState(3);
		host.Run("tap 1 0");
		host.Run("tap 1 1");
		Assert.Contains(" 0  S S S G W S G W\n 1  W W G", Tiles(host));
		Assert.True(Pm.puzzle_input_handler.isLocked());
		// At 0.3 s the matched row is holes. After 3 s the three stones are stored, the holes are
		// refilled and input is unlocked.
		host.Run("wait 0.3");
		Assert.Contains(" 0  . . . G W S G W", Tiles(host));
		host.Run("wait 3");
		Assert.Contains("storage 2x3: Stone 3/30\n", host.Run("show"));
		Assert.DoesNotContain(".", Tiles(host));
		Assert.False(Pm.puzzle_input_handler.isLocked());
	}

	[Fact]
	public void RunsAcrossAndDownWithTheirLengths_RemovalTilesLeftOut()
	{
		Play.NewGame("puzzle-runs");
		// In row 0 the stones at columns 5, 6 and 7 lose (7,0) to its Remove2 effect, leaving a
		// run of 2. Row 7 has four Cloth at columns 2 to 5, and column 0 holds four grain in rows
		// 0 to 3. The runs across come before the run down.
		Board(Plain, "0 1 G", "0 2 G", "2 7 T", "3 7 T", "4 7 T", "5 7 T", "6 0 S", "7 0 S");
		Pm.getTileItem(7, 0).setEffect(Item.Effect.Remove2);
		List<string> found = new List<string>();
		foreach (Combo c in Combos())
			found.Add(c.resource_type_ + " " + c.length + " from " + c.coords_[0].x_ + "," + c.coords_[0].y_);
		Assert.Equal(new[] { "Stone 2 from 5,0", "Cloth 4 from 2,7", "Grain 4 from 0,0" }, found);
	}

	[Fact]
	public void GeneratedTilesFollowTheWeightsWithANegativeOneAsZeroAndAFilledGridHoldsNoRun()
	{
		Play.NewGame("puzzle-fill");
		HashSet<Resource.ResourceType> drawn = new HashSet<Resource.ResourceType>();
		for (int i = 0; i < 200; i++)
			drawn.Add(Pm.generateTile(new Dictionary<Resource.ResourceType, int> {
				{ Resource.ResourceType.Grain, 2 }, { Resource.ResourceType.Wood, 0 }, { Resource.ResourceType.Stone, 2 } }));
		// Wood, with weight 0, is never drawn, so only grain and stone appear.
		Assert.Equal(2, drawn.Count);
		Assert.DoesNotContain(Resource.ResourceType.Wood, drawn);
		// A pair of grain both to the left and above leaves grain at -2, which weighs as 0.
		drawn.Clear();
		for (int i = 0; i < 200; i++)
			drawn.Add(Pm.generateTile(new Dictionary<Resource.ResourceType, int> {
				{ Resource.ResourceType.Grain, -2 }, { Resource.ResourceType.Wood, 2 }, { Resource.ResourceType.Stone, 2 } }));
		Assert.Equal(new HashSet<Resource.ResourceType> { Resource.ResourceType.Wood, Resource.ResourceType.Stone }, drawn);

		for (int i = 0; i < 30; i++)
		{
			// Thirty fresh fills, none of them with a run.
			Pm.fillGrid();
			Assert.Empty(Combos());
		}
	}

	[Fact]
	public void MovesAreFoundBesideAPairAcrossOrDown()
	{
		Play.NewGame("puzzle-moves");
		Board(Plain);
		Assert.False((bool)Call("areMovesAvailable"));
		// Row 0 reads G G W G, so moving the G at column 3 into column 2 makes a run. A vertical
		// pair in column 0 with a G at row 3 works the same way.
		Board(Plain, "1 0 G", "2 0 W");
		Assert.True((bool)Call("areMovesAvailable"));
		Board(Plain, "0 1 G");
		Assert.True((bool)Call("areMovesAvailable"));
	}

	[Fact]
	public void WithNoMoveANewBoardFalls_ByDayTimeMovesOn_AtNightTheHeroLosesHalf()
	{
		Host host = Village("puzzle-stuck");
		Board(Plain);
		int before = WorldManager.Instance.celestial_position_;
		Call("onCascadeAnimationFinished", 0);
		// The swap's own step, then the five that a new board skips.
		Assert.Equal(before + 6, WorldManager.Instance.celestial_position_);
		host.Run("wait 5");
		Assert.DoesNotContain(" 0  G W S G W S G W", Tiles(host));
		Assert.DoesNotContain(".", Tiles(host));

		WorldManager.Instance.changePhase();
		host.Run("wait 3");
		GameManager.Instance.health_ = 21;
		Board(Plain);
		Call("onCascadeAnimationFinished", 0);
		// At night a stuck board costs half the health, rounded down: 21 becomes 10.
		Assert.Equal(10, GameManager.Instance.health_);
	}

	[Fact]
	public void RewardsByResourceAndTheBuildingMultiplier_ASharedTilePaidOnce()
	{
		Host host = Village("puzzle-reward");
		GameManager.Instance.health_ = 10;
		// Four grain, four mana, and an L of wood: five tiles in two combos that share a corner.
		Board(Plain, "0 1 G", "0 2 G", "0 6 M", "1 6 M", "2 6 M", "3 6 M", "6 2 W", "7 2 W", "7 4 W");
		// Four grain heal 4 (10 to 14) and four mana stop at 3. The wood L, row 2 columns 5 to 7
		// plus column 7 rows 2 to 4, stores 5, with the corner counted once.
		WorldManager.Instance.handleCombos(Combos(), 0);
		Assert.Equal(14, GameManager.Instance.health_);
		Assert.Equal(3, GameManager.Instance.inventory_.mana_);
		Assert.Contains("storage 2x3: Wood 5/30\n", host.Run("show"));

		// With the wood building at level 1, each tile pays 2. The 16 wood of rows 0 and 7 add 32
		// to the 5 already stored, and the 37 splits as 30 and 7.
		WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Wood).current_level_ = 1;
		Board("WWWWWWWW/WSGWSGWS/SGWSGWSG/GWSGWSGW/WSGWSGWS/SGWSGWSG/GWSGWSGW/WWWWWWWW");
		WorldManager.Instance.handleCombos(Combos(), 0);
		Assert.Contains("storage 2x3: Wood 30/30, Wood 7/30\n", host.Run("show"));
	}

	[Fact]
	public void AComboOfFourLeavesAManaTileOnceMagicIsOn()
	{
		Host host = Village("puzzle-mana");
		for (int magic = 0; magic < 2; magic++)
		{
			// Pass 0 has no gems and no mana building. Pass 1 has four gems and the mana building
			// at level 0. Swapping (5,0) with (5,1) lines up four wood in row 0, columns 4 to 7.
			GameManager.Instance.inventory_.gems_ = 4 * magic;
			WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Mana).current_level_ = magic - 1;
			Board(Plain, "6 0 W", "5 1 W");
			host.Run("tap 5 0");
			host.Run("tap 5 1");
			host.Run("wait 3");
			Assert.Equal(magic == 1, Tiles(host).Contains("M"));
		}
	}

	[Fact]
	public void AMatchedExplodingTileHurtsTheHeroAndBlastsItsNeighboursIntoHoles()
	{
		Host host = Village("puzzle-explode");
		GameManager.Instance.health_ = 100;
		Board(Plain, "2 3 W");
		Pm.getTileItem(2, 3).setEffect(Item.Effect.Explode);
		// Swapping the G at (3,3) with the W below makes four wood in row 3. The exploding (2,3)
		// costs 30 health, and ~ and * mark the blast in the printed rows.
		host.Run("tap 3 3");
		host.Run("tap 3 4");
		host.Run("wait 0.17");
		Assert.Equal(70, GameManager.Instance.health_);
		Assert.Contains(" 2  S G~W~S~G W S G\n 3  G W~W*W~W S G W\n 4  W S~G~G~S G W S", Tiles(host));
		host.Run("wait 0.3");
		Assert.Contains("storage 2x3: Wood 2/30\n", host.Run("show"));
		host.Run("wait 3");
		// In a corner the three blasted tiles make no run, yet their holes fill with the combo's
		// (a move stays at the far corner, so no new board hides them).
		GameManager.Instance.health_ = 100;
		Board(Plain, "0 0 W", "2 1 W", "7 6 S");
		Pm.getTileItem(0, 0).setEffect(Item.Effect.Explode);
		// Seeds the refill so the holes fill the same way on every run.
		Random.InitState(1);
		host.Run("tap 2 0");
		host.Run("tap 2 1");
		host.Run("wait 3");
		Assert.DoesNotContain(".", Tiles(host));
	}

	[Fact]
	public void AnExplosionClearedByThePhaseCountsItsCombosAfreshWhenSetAgain()
	{
		Host host = Village("puzzle-explode-count");
		Board(Plain);
		Pm.getTileItem(7, 7).setEffect(Item.Effect.Explode);
		// Each call sets S W S over S in the top-left corner and swaps (1,0) with (1,1), making a
		// stone run of three.
		void Combo()
		{
			Set("0 0 S", "1 0 W", "2 0 S", "1 1 S");
			Random.InitState(3);
			host.Run("tap 1 0");
			host.Run("tap 1 1");
			host.Run("wait 3");
		}
		// After four such combos an exploding stone is shown, and the phase change clears it. Once
		// an explosion is set again, a single combo shows one.
		for (int i = 0; i < 4; i++)
			Combo();
		Assert.Contains("S*", Tiles(host));
		WorldManager.Instance.changePhase();
		host.Run("wait 3");
		Assert.DoesNotContain("*", Tiles(host));

		Pm.getTileItem(7, 7).setEffect(Item.Effect.Explode);
		Combo();
		Assert.Contains("S*", Tiles(host));
	}

	[Fact]
	public void AForcedCascadeStopsItsTweensAndLeavesItsTilesOnTheirSquares()
	{
		Host host = Village("puzzle-cascade");
		Board(Plain, "0 0 S");
		host.Run("tap 1 0");
		host.Run("tap 1 1");
		// Steps single frames, at most 30, until the cascade component appears.
		for (int i = 0; i < 30 && !Pm.GetComponent<ComboCascadeMovement>(); i++)
			host.Frames(1);
		ComboCascadeMovement cascade = Pm.GetComponent<ComboCascadeMovement>();
		Assert.NotEqual(Vector3.zero, Pm.getTileItem(0, 0).transform.localPosition);
		// forceFinish removes the component, puts the row-0 tiles back at local zero and leaves no
		// iTween on them.
		cascade.forceFinish();
		Assert.Null(Pm.GetComponent<ComboCascadeMovement>());
		for (int x = 0; x < 3; x++)
		{
			Item item = Pm.getTileItem(x, 0);
			Assert.Equal(Vector3.zero, item.transform.localPosition);
			Assert.Equal(0, iTween.Count(item.gameObject));
		}
	}
}
