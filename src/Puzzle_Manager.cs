using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleManager : MonoBehaviour
{
    public static PuzzleManager Instance;

    #region Public Variables
    public Puzzle_InputHandler puzzle_input_handler
    {
        get { return GetComponent<Puzzle_InputHandler>(); }
    }

    public GameObject grid_square_prefab_;
    public GameObject grid_square_item_prefab_;

    public Transform grid_pivot_;

    public int grid_rows_ = 8;
    public int grid_columns_ = 8;

    public float element_spacing_ = 0.1f;

    public int waitFlag = 0;
    #endregion

    #region Private Variables
    private Item selected_item_;
    [SerializeField]
    private Square[] square_grid_;
    #endregion

	public int[] combo_mask_;

	private SwapMovement current_swap_movement_;

    #region Behaviour methods
    public void Awake ()
    {
        Instance = this;

        // Both arrays are sized from the row and column counts at Awake, so changing grid_rows_ or
        // grid_columns_ afterwards leaves indices out of range.
        square_grid_ = new Square[grid_rows_ * grid_columns_];

		combo_mask_ = new int[grid_rows_ * grid_columns_];

		displayGrid ();

        initEvents();
	}

    void Start()
    {

    }


    #endregion 

    #region Game Events methods
    private void initEvents()
    {
        EventDispatcher.OnBuildingUpdatedHandler    += onBuildingUpdated;
        EventDispatcher.OnDragonLandedHandler       += onChangeDragonActionTiles;
        EventDispatcher.OnLoadGameHandler           += onLoadGameComboCheck;
	}

    private void OnDestroy()
    {
        EventDispatcher.OnBuildingUpdatedHandler    -= onBuildingUpdated;
        EventDispatcher.OnDragonLandedHandler       -= onChangeDragonActionTiles;
        EventDispatcher.OnLoadGameHandler           -= onLoadGameComboCheck;
    }
       
    /// <summary>
    /// Update the tiles
    /// </summary>
    public void onChangeDragonActionTiles()
    {
        for(int row = 0; row < grid_rows_; ++row)
        {
            for(int col = 0; col < grid_columns_; ++col)
            {
                Item action_item = getTileItem(col, row);
                Resource action_resource = ResourceFactory.Instance.getResource(action_item.getResource());

                // Mana tiles and tiles whose night effect is not Spawn are skipped. Spawn tiles
                // queue the dragon's attacks, so they fade to the dragon look.
                if(action_resource.type_ == Resource.ResourceType.Mana)
                    continue;
                if (action_resource.night_effect_ != Resource.NightEffectType.Spawn)
                    continue;

                action_item.launchFadeInOutAnimation();
            }
        }
    }
	
	/// <summary>
	/// Called when a building is upgraded
	/// </summary>
	/// <param name="building">Building.</param>
    public void onBuildingUpdated(Building building)
    {
        for(int row = 0; row < grid_rows_; ++row) 
		{
			for(int col = 0; col < grid_columns_; ++col) 
			{
                // Only tiles of the building's resource whose using_level differs from the
                // building's current level are refreshed.
                Resource.ResourceType building_resource = building.related_resource_;
                
                if(building_resource != getTileResourceType(col, row))
                    continue;

				Item item = getTileItem(col, row);

                //Firts: check the element need some update
                if(item.using_level == building.current_level_)
                    continue;

                //Second: Special case of the event building, if the item is on NoLevel, it means the first time it's loaded or the first level is up
                if(building_resource == Resource.ResourceType.Grain)
                {
                    //Multiple conditions here based on the old event_level
                    if(item.using_level == -1) //this is the level up case or the first launch -> it would need to change the preview
                        item.update_item(false); //to not execute the particles on the item
                    else //this only occurs when the item is on active state
                       item.launchFadeInOutAnimation();
                }
                else //for any other resource, we will need to set it with particles
                    item.launchFadeInOutAnimation();
			}
		}
	}
    #endregion



    #region Puzzle methods

	/// <summary>
	/// Displays the grid of tiles, this is used in order to create all the puzzle pieces and to instantiate all the needed variables
	/// </summary>
	private void displayGrid () 
	{
        if (grid_pivot_ != null) //Just to be safe
        {
            // The start point is the top-left cell, and half the prefab's lossyScale is used as
            // each cell's size. grid_columns_/2 is integer division, so with odd counts the
            // spacing term rounds down and the board sits off-centre.
            float x_pos = grid_pivot_.position.x - grid_square_prefab_.transform.lossyScale.x / 2.0f * grid_columns_ / 2.0f - grid_columns_ / 2 * element_spacing_ - element_spacing_ / 2.0f;
            float y_pos = grid_pivot_.position.y + grid_square_prefab_.transform.lossyScale.y / 2.0f * grid_rows_ / 2.0f + grid_rows_ / 2 * element_spacing_ + element_spacing_ / 2.0f;

            for (int row = 0; row < grid_rows_; ++row)
            {
                for (int col = 0; col < grid_columns_; ++col)
                {
                    Vector3 square_position = new Vector3(x_pos + col * element_spacing_ + col * grid_square_prefab_.transform.lossyScale.x / 2.0f, y_pos - row * element_spacing_ - row * grid_square_prefab_.transform.lossyScale.y / 2.0f, 0.0f);
                    GameObject square_object = Instantiate(grid_square_prefab_, square_position, Quaternion.identity) as GameObject;

                    square_object.transform.parent = grid_pivot_;
                    square_object.gameObject.name = col + "_" + row;

                    Square square = square_object.GetComponent<Square>();
                    square.setPosition(col, row);
                    // Cells are stored row-major at row*grid_columns_+col. getTileItem, save and
                    // load all use this same layout.
                    square_grid_[row * grid_columns_ + col] = square;

                    fadeIn(square);
                }
            }
        }
	}

	public void OnPuzzleElementClicked (Item clicked_item) 
	{
        // During a world transition, clicks only clear the current selection, and no swap starts.
        if (!WorldManager.Instance.on_transition_)
        {
			AudioManager.Instance.play (AudioManager.Channel.Sound, AudioManager.Instance.fx_tile_click);
            if (selected_item_ == null)
            {
				select (clicked_item);
			} 
			else
            {
				// A second click on the same tile, or on a tile that is not adjacent, only
				// deselects. In both cases the selection is cleared afterwards.
				if (selected_item_ != clicked_item && areAdjacent (selected_item_.transform.parent.GetComponent<Square> (), clicked_item.transform.parent.GetComponent<Square> ()))
                {
					swapWith (selected_item_, clicked_item);
				}

				deselect ();
			}
		} 
        else
        {
            if (selected_item_ != null) 
			{
				selected_item_.deselect ();
                selected_item_ = null;
			} 
            else 
            {
                Debug.Log("Selected_Item is null; prevented error from ocurring.");
			}
		}
	}

	/// <summary>
	/// Clears the grid by making holes, usefull when new dragon calls begin
	/// </summary>
	private void clearGrid ()
	{
        for (int row = 0; row < grid_rows_; ++row)
        {
            for (int col = 0; col < grid_columns_; ++col)
            {
                Item item = getTileItem(col, row);

                if(item != null)
                    item.setResource(Resource.ResourceType.Hole, false);
            }
        }
	}

    public void animateFillGrid(float delay = 0.0f, System.Action callback = null)
    {
        // Input stays locked until startFillGridAnimation runs, which happens only after every
        // tile has reported its fade.
        puzzle_input_handler.lockInput();

        if (this.isActiveAndEnabled)
        {
            StartCoroutine(animateFillGridCorroutine(delay, callback));
        }
        else
        {
            startFillGridAnimation(delay, callback);
        }
    }

    private IEnumerator animateFillGridCorroutine(float delay, System.Action callback)
    {
        for (int row = 0; row < grid_rows_; row++)
        {
            for (int col = 0; col < grid_columns_; col++)
            {
                Item item = getTileItem(col, row);

                if (item != null)
                {
                    item.fadeTileToAlpha(Random.Range(0.05f, 0.5f));
                }
            }
        }

        // Each tile is expected to increment waitFlag when its fade ends. The loop waits until all
        // grid_rows_*grid_columns_ have done so, then resets the count for the next fill. If fewer
        // tiles report, this waits forever.
        while (waitFlag < grid_rows_ * grid_columns_)
        {
            yield return new WaitForEndOfFrame();
        }
        waitFlag = 0;

        startFillGridAnimation(delay, callback);
    }

    private void startFillGridAnimation(float delay, System.Action callback)
    {
        // A cascade still running from an earlier call is stopped before a new one is added, so
        // two never run at once.
        FillGridCascade fill_grid_cascade = GetComponent<FillGridCascade>();
        if (fill_grid_cascade != null)
        {
            Debug.Log("Killing grid cascade.");
            fill_grid_cascade.forceQuit();
        }
        puzzle_input_handler.unlockInput();

        fill_grid_cascade = gameObject.AddComponent<FillGridCascade>();
        fill_grid_cascade.startAnimation(delay, callback);
    }

    /// <summary>
    /// Fills the grid with tiles
    /// </summary>
    public void fillGrid()
    {
		for (int row = 0; row < grid_rows_; ++row) 
		{
			// The weights are rebuilt for every cell, because the subtractions below are specific
			// to that cell.
			for (int col = 0; col < grid_columns_; ++col) 
			{
                //Get count for each item
                Dictionary<Resource.ResourceType, int> count = equitativeTileMap();
                
				// Each neighbour to the left or above of the same type lowers that type's weight
				// by 1. A matching pair lowers it by 2. With a base weight of 2, a pair drops the
				// type to 0 and it cannot be picked, so the fill never makes a run of three. A
				// single neighbour drops it to 1, which halves its chance.
				if(col > 0 )
                {

                    // subtract the value of the item with the same type as the one on its left for its left
                    Resource.ResourceType res_left = getTileResourceType(col - 1, row);
                    // The keys come from getTileResourceType. A type that equitativeTileMap did
                    // not add, such as Hole, Mana or an unbuilt Clay or Cloth, has no key and
                    // would throw here.
                    count[res_left]--;

                    //just subtract it once, no need to check under this point since if this simbol is there, it already has
                    if(col > 1)
                        if (getTileResourceType(col - 2, row) == res_left)
                        {
                            count[res_left]--;
                        }
                        
                }
				
				if(row > 0 )
                {
                    //same as the previous case, but with the item that is above the current one
                    Resource.ResourceType res_down = getTileResourceType(col, row - 1);
                    count[res_down]--;

                    if (row > 1) //Not more than 2 of the same
                    {
                        if (getTileResourceType(col, row - 2) == res_down)
                        {
                            count[res_down]--;
                        }
                            
                    }
					
				}

                //do the probability and assign the Resource, for example if total is 9 and grain 3, wood 3, stone 3 it will be 1/3 chance for each
                Resource.ResourceType new_type = generateTile(count);
                Item item = getTileItem(col, row);
                item.setResource(new_type, true);
			}
		}
    }

	/// <summary>
	/// Swap the tiles between them (in the grid)
	/// </summary>
	/// <param name="selected">Selected.</param>
	/// <param name="clicked">Clicked.</param>
	private void swapWith (Item selected, Item clicked)
	{
        puzzle_input_handler.lockInput ();

		// The swap component stays alive after the swap so that onSwapped can reverse it when no
		// match forms. It is destroyed once a combo is found or the reverse has finished.
		current_swap_movement_ = gameObject.AddComponent<SwapMovement> ();
		current_swap_movement_.init (selected, clicked);
        current_swap_movement_.doSwap(onSwapped);
	}
		


	/// <summary>
	/// Used to set a item as the one that is currently selected
	/// </summary>
	/// <param name="item">Item.</param>
	private void select (Item item)
	{
		selected_item_ = item;
		selected_item_.select ();
	}

	/// <summary>
	/// Used to deselect the tiles
	/// </summary>
	private void deselect ()
	{
        if (selected_item_ != null)
        {
            selected_item_.deselect();
        }
            
		selected_item_ = null;
	}

	/// <summary>
	/// check if any combo is formed in the grid
	/// </summary>
	/// <returns><c>true</c>, if any combos were formed, <c>false</c> otherwise.</returns>
	private List<Combo> checkCombos ()
	{
		List<Combo> combos = new List<Combo> ();
		combos.AddRange (checkHorizontalCombos ());
		combos.AddRange (checkVerticalCombos ());

        Item aux_item = null;
        for (int row = 0; row < grid_rows_; ++row)
        {
            // Every column is scanned for Remove and Remove2 tiles, which leave their combos.
            for (int col = 0; col < grid_columns_; ++col)
            {
                aux_item = getTileItem(col, row);
                if (aux_item.current_effect_ == Item.Effect.Remove || aux_item.current_effect_ == Item.Effect.Remove2)
                {
                    
                    // simbol decays
                    foreach (Combo combo in combos)
                    {

                        int i = combo.members_.FindIndex(obj => obj == aux_item);
                        if (i >= 0)
                        {
                            combo.members_.RemoveAt(i);
                            combo.coords_.RemoveAt(i);
                        }
                        
                    }
                }
            }
        }


		return combos;
	}

	/// <summary>
	/// Checks the horizontal combos.
	/// </summary>
	/// <returns><c>true</c>, if any horizontal combos were found, <c>false</c> otherwise.</returns>
	private List<Combo> checkHorizontalCombos ()
	{
        List<Combo> combos = new List<Combo>();

        for (int row = 0; row < grid_rows_; ++row)
        {
            // The test for three uses col+2, so the bound stops two short of the edge.
            for (int col = 0; col < grid_columns_ - 2; ++col)
            {
                if (getTileItem(col, row) == null) continue;
                Resource.ResourceType type = getTileItem(col, row).getResource();
                if (type == getTileItem(col + 1, row).getResource())
                {
                    if(type == getTileItem(col + 2, row).getResource())
                    { //combo
                        // onMatch is called on all three seed tiles when any one of them has the
                        // Explode effect. Tiles beyond the first three in a longer run are not
                        // included.
                        if (getTileItem(col, row).current_effect_ == Item.Effect.Explode ||
                            getTileItem(col + 1, row).current_effect_ == Item.Effect.Explode ||
                            getTileItem(col + 2, row).current_effect_ == Item.Effect.Explode)
                        {
                            getTileItem(col, row).onMatch();
                            getTileItem(col + 1, row).onMatch();
                            getTileItem(col + 2, row).onMatch();
                        }

                        Combo combo = new Combo(type);


                        // The run is extended to its full length. After the loop, col points one
                        // past the run's last tile, so col-- leaves the for loop's ++col to resume
                        // just after the run. This keeps one run from being counted again from its
                        // middle.
                        do
                        {
                            Square square = getTileItem(col, row).transform.parent.GetComponent<Square>();
                            combo.members_.Add(square.item_);
                            combo.coords_.Add(new Vector2_Int(square.grid_Pos_X, square.grid_Pos_Y));
                            col++;
                        } while (col < grid_columns_ && getTileItem(col, row).getResource() == type);


                        col--; //Remove the last +1
                        combos.Add(combo);
                    }
                }
            }
        }

		return combos;
	}

	/// <summary>
	/// Checks the vertical combos.
	/// </summary>
	/// <returns><c>true</c>, if any vertical combos were found, <c>false</c> otherwise.</returns>
	private List<Combo> checkVerticalCombos ()
	{
		List<Combo> combos = new List<Combo> ();
		
        for (int col = 0; col < grid_columns_; ++col)
        {
            
            // This mirrors the horizontal scan with the axes swapped.
            for (int row = 0; row < grid_rows_ - 2; ++row)
            {
                if (getTileItem(col, row) == null) continue;
                Resource.ResourceType type = getTileItem(col, row).getResource();
                if (type == getTileItem(col, row + 1).getResource())
                {
                    if (type == getTileItem(col, row + 2).getResource())
                    { //combo
                        if (getTileItem(col, row).current_effect_ == Item.Effect.Explode ||
                            getTileItem(col, row + 1).current_effect_ == Item.Effect.Explode ||
                            getTileItem(col, row + 2).current_effect_ == Item.Effect.Explode)
                        {
                            getTileItem(col, row).onMatch();
                            getTileItem(col, row + 1).onMatch();
                            getTileItem(col, row + 2).onMatch();
                        }

                        Combo combo = new Combo(type);

                        do
                        {
                            Square square = getTileItem(col, row).transform.parent.GetComponent<Square>();
                            combo.members_.Add(square.item_);
                            combo.coords_.Add(new Vector2_Int(square.grid_Pos_X, square.grid_Pos_Y));
                            row++;
                        } while (row < grid_rows_ && getTileItem(col, row).getResource() == type);


                        row--; //Remove the last +1
                        combos.Add(combo);
                    }
                }
            }
        }

		return combos;
	}
       
    /// <summary>
    /// Grain, Wood and Stone always start at weight 2. Clay and Cloth are added at weight 2 only
    /// when their building's level is above -1. getBuildingByResource must return a building for
    /// both, or this throws.
    /// </summary>
    public Dictionary<Resource.ResourceType, int> equitativeTileMap()
    {
        Dictionary<Resource.ResourceType, int> pCounts = new Dictionary<Resource.ResourceType, int>();
        pCounts.Add(Resource.ResourceType.Grain, 2);
        pCounts.Add(Resource.ResourceType.Wood, 2);
        pCounts.Add(Resource.ResourceType.Stone, 2);


        //if we get here the total probabilities of a tile will change, depending on the buildings built

        if(WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Clay).current_level_ > -1)
        {
            pCounts.Add(Resource.ResourceType.Clay, 2);
        }
        if (WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Cloth).current_level_ > -1)
        {
            pCounts.Add(Resource.ResourceType.Cloth, 2);
        }

        return pCounts;
    }

    /// <summary>
    /// Calculate the sum of all the numbers in the dictionary
    /// </summary>
    /// <param name="pCount"></param>
    /// <returns></returns>
    public float getTotalProbability(Dictionary<Resource.ResourceType, int> pCount)
    {
        float total = 0;
        foreach (Resource.ResourceType key in pCount.Keys)
        {
            total += pCount[key] < 0 ? 0 : pCount[key];
        }
        return total;
    }

    /// <summary>
    /// Generate the tile giving by the given probabilities
    /// </summary>
    /// <param name="pCounts"> a dictionary containing the current tiles and their probabilities</param>
    /// <param name="total"> sum of probabilities, can be passed as a parameter or it can be calculated at the time of the call using the Current dictionary/parameter </param>
    /// <returns></returns>
    public Resource.ResourceType generateTile(Dictionary<Resource.ResourceType, int> pCounts, float total = -1)
    {
        //if total is already calculated, there is no need to calculate it again
        if (total == -1)
        {
            total = getTotalProbability(pCounts);
        }
            

        // The keys are walked in dictionary order, and each one takes a slice of [0,1) equal to
        // weight/total, a negative weight counting as 0 as it does in the total. With Grain 2,
        // Wood 0 and Stone 2, the total is 4, so r < 0.5 gives Grain and r >= 0.5 gives Stone.
        // If every weight is zero, the total is 0 and each probability is NaN or infinite, so
        // the result falls through to the last key.
        float current = 0; //used to check ranges of probabilities.
        float r = Random.value; //get a random value between 0 and 1
        Resource.ResourceType fallback = Resource.ResourceType.Grain; 

        foreach (Resource.ResourceType key in pCounts.Keys)
        {
            // fallback is updated before the test, so if rounding lets r pass every slice, the
            // last key is returned.
            fallback = key;
            float probability = (float)(pCounts[key] < 0 ? 0 : pCounts[key]) / total;
            //check if we are on the range corresponding to this resource probability, if so then this is the resource
            if (r < current + probability)
            {
                break;
            }
            else
            {
                current += probability;
            }
        }

        return fallback;
    }

	/// <summary>
	/// Starts the combo animation.
	/// </summary>
	/// <returns>The combo animation.</returns>
	/// <param name="item">Item.</param>
	/// <param name="swap_direction">Swap direction.</param>
	private void startComboAnimation (List<Combo> combos, int swap_direction) 
	{
        EventDispatcher.OnSuccesfullComboMovement();
		HashSet<Square> matchedSquares = new HashSet<Square>();

		foreach(Combo combo in combos)
        {
			foreach(Item item in combo.members_)
            {
				Square square = item.transform.parent.GetComponent<Square>();
				startHoleAnimation(square);
                matchedSquares.Add(square);
			}
		}


		StartCoroutine (comboAnimationDelay(combos, matchedSquares, swap_direction));
	}


	private IEnumerator comboAnimationDelay (List<Combo> combos, HashSet<Square> matchedSquares, int swap_direction) 
	{        
        ComboRewardAnimation combo_reward_animation = gameObject.AddComponent<ComboRewardAnimation>();
        combo_reward_animation.startAnimation(combos, swap_direction);
        
        yield return new WaitForSeconds(0.2f);
        
        // Each matched square is removed from the set once isHole() is true, presumably after its
        // hole animation. The refill waits until every one has turned into a hole.
        matchedSquares.RemoveWhere(s => s.isHole());
        
		while (matchedSquares.Count > 0) 
		{
			yield return new WaitForSeconds(0.05f);
			matchedSquares.RemoveWhere(s => s.isHole());
		}

        if (WorldManager.Instance.dude_.gone_ == false)
        {
            treatComboTiles(combos, swap_direction);
        }
        else
        {

            // If dude_ is gone, the combos are not processed and the board is refilled instead.
            Instance.animateFillGrid(1.5f);
            Debug.Log("Trying to call this when dude is dead would crash the grid");
        }
	}

	/// <summary>
	/// Fades in. used for reseting the grid
	/// </summary>
	private void fadeIn()
    {
		foreach(Square square in square_grid_)
        {
			square.setOpacity (0.0f);
			fadeIn(square);
		}
	}

	/// <summary>
	/// fades in a square item
	/// </summary>
	/// <param name="square">Square.</param>
	private void fadeIn (Square square)
    {
		Hashtable table = new Hashtable();
		table.Add(Constants.kTweenparam_From, 0.0f);
		table.Add(Constants.kTweenparam_To, 1.0f);
		table.Add(Constants.kTweenparam_Time, 0.2f);
		table.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);
		table.Add(Constants.kTweenparam_OnUpdate_Callback, "setOpacity");
		iTween.ValueTo(square.gameObject, table);
	}


	/// <summary>
	/// Starts the combo animation.
	/// </summary>
	///<param name="square">Square.</param>
	private void startHoleAnimation (Square square) 
	{
		Hashtable table = new Hashtable();
		table.Add(Constants.kTweenparam_From, 1.0f);
		table.Add(Constants.kTweenparam_To, 0.0f);
		table.Add(Constants.kTweenparam_Time, Constants.kTime_To_Tween_Hole);
		table.Add(Constants.kTweenparam_EaseType, iTween.EaseType.linear);
		table.Add(Constants.kTweenparam_OnUpdate_Callback, "setOpacity");
		table.Add(Constants.kTweenparam_OnComplete_Callback, "onHoleAnimationComplete");
		iTween.ValueTo(square.gameObject, table);
	}


	private void treatComboTiles (List<Combo> combos, int swap_direction) 
	{
        List<Vector2_Int> possible_gems = WorldManager.Instance.handleCombos(combos, swap_direction);
        fillEmptyTiles(swap_direction, possible_gems);
	}

	private void fillEmptyTiles (int swap_direction, List<Vector2_Int> possible_gems) 
	{
		List<Square> involved_squares = new List<Square> ();

        // Holes are scanned bottom-up in each column. For every hole, the nearest non-hole tile
        // above it is swapped into it by exchanging parents, so the hole rises and lower holes are
        // filled first.
        for (int col = grid_columns_ - 1; col >= 0; --col)
        {
            for (int row = grid_rows_ - 1; row >= 0; --row) 
			{
				Item item = getTileItem(col, row);
				if(item.getResource() == Resource.ResourceType.Hole) 
				{
					Square square = item.transform.parent.GetComponent<Square>();
					involved_squares.Add(square);
					//search from this point up
					if(row > 0) {
						for(int y = row - 1; y >= 0; --y) {
							Item item_to_maintain = getTileItem(col, y);
							if(item_to_maintain.getResource() != Resource.ResourceType.Hole) 
							{ 

								// A gem recorded at the hole's coordinates moves with the tile
								// that falls into it, so its coordinates are rewritten to the
								// square that tile came from. That square becomes the new hole
								// that is refilled below.
								Vector2_Int gem = possible_gems == null ? null : possible_gems.Find(obj => obj.x_ == col && obj.y_ == row);
								if (gem != null)
								{
									square = item_to_maintain.transform.parent.GetComponent<Square>();
									gem.x_ = square.grid_Pos_X;
									gem.y_ = square.grid_Pos_Y;
								}

                                // The items trade parent squares, and each Square.item_ is then
                                // reset, so square_grid_ lookups return the moved items. The
                                // parent swap and the item_ reset must stay together.
                                Transform aux = item_to_maintain.transform.parent;
								item_to_maintain.transform.parent = item.transform.parent;
								item.transform.parent = aux;
								item.transform.parent.GetComponent<Square>().item_ = item;
								item_to_maintain.transform.parent.GetComponent<Square>().item_ = item_to_maintain;

								Square sibling_square = item_to_maintain.transform.parent.GetComponent<Square>();
								if(involved_squares.Find(obj => obj == sibling_square) == null) {
									involved_squares.Add(sibling_square);
								}

								break;
							}
						}
					}
				}
			}
		}
         

		// max_row grows as the scan moves right to left, bottom to top. The offset (max_row - row
		// + 1) stacks new tiles above the board, one slot per step, so the lowest hole starts
		// closest. With max_row 5 and rows 5, 4 and 3 as holes, the offsets are 1, 2 and 3.
		int max_row = -1;
        // One weight map is built for the whole refill, and its total is computed once and passed
        // to generateTile. Unlike fillGrid, new tiles ignore their neighbours, so a refill can
        // form new matches, which onCascadeAnimationFinished then picks up.
        Dictionary<Resource.ResourceType, int> count = equitativeTileMap();
        float total = getTotalProbability(count);
        for (int col = grid_columns_ - 1; col >= 0; --col)
        {
            for (int row = grid_rows_ - 1; row >= 0; --row)
            {
                Item item = getTileItem(col, row);
                if (item.getResource() == Resource.ResourceType.Hole)
                {
					Square square = item.transform.parent.GetComponent<Square>();
					max_row = Mathf.Max(max_row, square.grid_Pos_Y);

					// The item keeps its square's depth (z).
					Vector3 new_item_pos = new Vector3(square.transform.position.x,0.0f, square.transform.position.z);
					new_item_pos += Vector3.up * grid_pivot_.position.y / 2.0f;
					new_item_pos += Vector3.up * grid_rows_ / 2.0f * grid_square_prefab_.transform.lossyScale.y / 2.0f;
					new_item_pos += Vector3.up * (grid_rows_ / 2 + 1) * element_spacing_;
					Vector3 rep = Vector3.up * (float)(max_row - square.grid_Pos_Y + 1);
					new_item_pos += rep * grid_square_prefab_.transform.lossyScale.y / 2.0f;
					new_item_pos += rep * element_spacing_;
					item.transform.position = new_item_pos;

					
					Vector2_Int gem = possible_gems == null ? null : possible_gems.Find(obj => obj.x_ == col && obj.y_ == row);

					// A gem position becomes Mana only during the day with magic enabled.
					// Otherwise the slot gets an ordinary weighted tile.
					if (gem != null && WorldManager.Instance.isDay() && GameManager.Instance.magicEnabled())
					{
						item.setResource(Resource.ResourceType.Mana, true);
					}
					else
					{
						//need to calculate the probability
						//taking in count the tiles around this one
						item.setResource(generateTile(count, total), true);
					}
				}
			}
		}

		startCascadeAnimation (involved_squares, swap_direction);
	}

	/// <summary>
	/// Starts the cascade animation.
	/// </summary>
	/// <param name="involved_squares">Involved squares.</param>
	/// <param name="swap_direction">Swap direction.</param>
	private void startCascadeAnimation (List<Square> involved_squares, int swap_direction) 
	{
		
		// A cascade that is still running is forced to finish before a new one starts, so tiles
		// are not moved by two cascades at once.
		ComboCascadeMovement combo_cascade_movement = GetComponent<ComboCascadeMovement>();

		if (combo_cascade_movement != null) 
		{
			combo_cascade_movement.forceFinish();
		}

		combo_cascade_movement = gameObject.AddComponent<ComboCascadeMovement>();
		combo_cascade_movement.startMovement(involved_squares, swap_direction, onCascadeAnimationFinished);
        
	}

    public void changePhase ()
    {
        List<Item> items = new List<Item>();
        
        // Collect all the Items that are currently in the puzzle grid
        foreach (Square square in square_grid_)
        {
            items.Add(square.item_);
        }

        // An earlier phase movement is terminated first, so only one moves the tiles at a time.
        ChangePhase_Puzzle_Movement movement = GetComponent<ChangePhase_Puzzle_Movement>();

        if (movement != null)
            movement.forceTerminate(); 

        gameObject.AddComponent<ChangePhase_Puzzle_Movement>().startMovement(items, notifyEndTileMovement);
    }

    private void notifyEndTileMovement()
    {
        EventDispatcher.OnEndTileMovement();
    }


    
    /// <summary>
    /// Clears the mask, set every space on the array to void ("-1")
    /// Used on game manager every new turn to force the moves and avoid cheats through map swaping
    /// </summary>
    public void clearMask()
    {
        // -1 means no id on grid
        for(int i = 0; i < grid_rows_*grid_columns_; i++)
        {
            combo_mask_[i] = -1;
        }
    }


    /// <summary>
    /// The search is delayed by 0.2s so it runs after the load has set every tile.
    /// </summary>
    private void onLoadGameComboCheck() {
        Invoke("onLoadSearchCombos", 0.2f);
    }

    private void onLoadSearchCombos() {

        // Side 0 and swap direction 0 mark the combos as coming from no swap.
        ComboRewardTile.Instance.swapSide(0);

        GameManager.Instance.count(Constants.kCount_Swapped, 1);

        List<Combo> combos = checkCombos();
        if (combos.Count > 0)
        {
            // No swap happened in this currentContext, since we are manually checking a loaded board
            startComboAnimation(combos, 0);

            if (current_swap_movement_ != null)
            {
                DestroyImmediate(current_swap_movement_);
            }
        }
    }

#endregion 
#region Utility methods
    private Resource.ResourceType getTileResourceType(int tile_x, int tile_y) 
	{
		Item item = getTileItem (tile_x, tile_y);
		if (item != null) 
		{
			return item.getResource();
		}

		Debug.LogError ("Non valid item found for X: " + tile_x + " Y: " + tile_y);
		return Resource.ResourceType.Hole;
	}


	/// <summary>
	/// Gets the tile item in the selected grid position
	/// </summary>
	/// <returns>The tile item.</returns>
	/// <param name="col">Col.</param>
	/// <param name="row">Row.</param>
	public Item getTileItem (int col, int row) 
	{
		// Only the upper bounds are checked. A negative col or row indexes the array directly, and
		// it either throws or, for a negative col in a row above 0, returns a cell from the
		// previous row.
		if (col < grid_columns_ && row < grid_rows_) 
		{
			return square_grid_ [row * grid_columns_ + col].item_;
		}

		Debug.LogError ("You have tried to access to a non valid position of the grid X: " + col + " Y: " + row);
		return null;
	}


	/// <summary>
	/// Checks if two tiles are adjacent or not
	/// </summary>
	/// <returns><c>true</c>, if adjacent was ared, <c>false</c> otherwise.</returns>
	/// <param name="square1">Square1.</param>
	/// <param name="square2">Square2.</param>
	private bool areAdjacent (Square square1, Square square2) 
	{
		if (square1 == null || square2 == null) 
		{
			return false;
		}

		int x_difference = Mathf.Abs (square1.grid_Pos_X - square2.grid_Pos_X);
		int y_difference = Mathf.Abs (square1.grid_Pos_Y - square2.grid_Pos_Y);

		return x_difference + y_difference == 1;
	}

    //helper function to see if the tiles will do combos
	private int adjacentCount(int col, int row, Resource.ResourceType res) 
	{
		int count = 0;
		if (col >= 0 && col < grid_columns_ && row >= 0 && row < grid_rows_) 
		{
			if(col > 0 && res == getTileItem(col-1, row).getResource()) 
			{
				++count;
			}
			if(col < grid_columns_ - 1 && res == getTileItem(col+1, row).getResource()) 
			{
				++count;
			}
			if(row > 0 && res == getTileItem(col, row-1).getResource()) 
			{
				++count;
			}
			if(row < grid_rows_ - 1 && res == getTileItem(col, row+1).getResource()) 
			{
				++count;
			}
		}
        return count;
	}
        	

    //used to check if there are more tiles available
	private bool areMovesAvailable () 
	{
		//Check in the horizontal direction
		for(int row = 0; row < grid_rows_; ++row) 
		{
			for(int col = 0; col < grid_columns_ - 1; ++col) 
			{				
				Item tile = getTileItem(col, row);
				Item adjacent = getTileItem(col + 1, row);
				if(tile.getResource() == adjacent.getResource()) 
				{
					//If we already have 1 of these then the col-1 should be != to the type
					int count_before = adjacentCount(col-1, row, tile.getResource());
					//Also if we have already 1 of these the col+2 must not match 
					int count_after = adjacentCount(col+2, row, tile.getResource());

					if(count_before > 1 || count_after > 1) 
					{
						return true;
					}
				}
			}
		}
		//Check in the vertical direction
		for(int col = 0; col < grid_columns_; ++col) 
		{
			for(int row = 0; row < grid_rows_ - 1; ++row) 
			{				
				Item tile = getTileItem(col, row);
				Item adjacent = getTileItem(col, row + 1);
				if(tile.getResource() == adjacent.getResource()) 
				{
					//If we already have 1 of these then the col-1 should be != to the type
					int count_before = adjacentCount(col, row - 1, tile.getResource());
					//Also if we have already 1 of these the col+2 must not match 
					int count_after = adjacentCount(col, row + 2, tile.getResource());

					if(count_before > 1 || count_after > 1) 
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	private void noMoreMoves () 
	{
		AudioManager.Instance.play (AudioManager.Channel.Sound, 
            AudioManager.Instance.fx_reset, null, false, 0);
        animateFillGrid(0.2f, notifyEndTileMovement);

        WorldManager.Instance.handleNoMoreMoves();
	}
#endregion

#region Callbacks 
	/// <summary>
	/// Called when the swap animation is finished
	/// </summary>
	private void onSwapped (int swap_direction) 
	{
        ComboRewardTile.Instance.swapSide(swap_direction);

        GameManager.Instance.count(Constants.kCount_Swapped, 1);

        List<Combo> combos =  checkCombos();
        if (combos.Count > 0) 
		{
			startComboAnimation (combos, swap_direction);

            // The combo path keeps input locked. It is unlocked only when a cascade ends with no
            // further combos.
            DestroyImmediate(current_swap_movement_);

        } 
		else 
		{
            // When no match forms, the same movement is run again to put the tiles back. Input
            // stays locked until onSwapReversed runs.
            current_swap_movement_.doSwap(onSwapReversed);
            WorldManager.Instance.onTilesSwapped();
		}
	}

	/// <summary>
	/// Called when the swap is reversed
	/// </summary>
	private void onSwapReversed (int swap_direction) 
	{
        if (current_swap_movement_ != null)
        {
            DestroyImmediate(current_swap_movement_);
            puzzle_input_handler.unlockInput();
        } 
	}
		

	/// <summary>
	/// Called when the cascade animation is finished
	/// </summary>
	private void onCascadeAnimationFinished (int swap_direction) 
	{
        // Cascades repeat until a pass finds no combos. Only then is input unlocked and the board
        // checked for a remaining move.
        List<Combo> combos = checkCombos();
        if (combos.Count > 0) 
		{
			startComboAnimation (combos, swap_direction);
		} 
		else
		{
			// Unlock input if no combos are available
			puzzle_input_handler.unlockInput ();
            WorldManager.Instance.onTilesSwapped();

			if(!areMovesAvailable()) {
				noMoreMoves();
			}
		}
	}
#endregion

#region Save System

    /// <summary>
    /// The board is stored under the _board_ tag appended to the given path, and load reads the
    /// same tag.
    /// </summary>
    public void save(string path)
    {
        int[] blueprint = new int[grid_rows_ * grid_columns_];

        for (int row = 0; row < grid_rows_; ++row)
        {
            for (int col = 0; col < grid_columns_; ++col)
            {
                Item item = getTileItem(col, row);

                // Each cell is saved as the integer value of its ResourceType, in row-major order,
                // so reordering that enum changes what old saves load as.
                blueprint[row * grid_columns_ + col] = (int)item.getResource();
            }
        }

        ES2.Save(blueprint, path + "?tag=_board_");
    }

    public void load(string path)
    {
        if (ES2.Exists(path + "?tag=_board_"))
        {
            int[] blueprint = ES2.LoadArray<int>(path + "?tag=_board_");

            Item item = null;
            // Only the saved length is read. A longer array than the grid makes getTileItem return
            // null, which then throws.
            for (int i = 0; i < blueprint.Length; i++)
            {
                int col = i % grid_columns_;
                int row = i / grid_columns_;

                item = getTileItem(col, row);
                item.setResource((Resource.ResourceType)blueprint[i], true);
            }
        }
        // The grid fades in even when no save exists.
        fadeIn();
    }

    #endregion
}
