/*
 * Keeps gathered resources as a grid of pooled Block objects, capped at rows times columns.
 * collectResource fills a block of the same type before creating a new one; it recurses on
 * overflow and drops the oldest block when the grid is full. updateBlockGrid then repositions
 * every block. setSize fixes the grid, init enables collection and clear returns all blocks to the
 * pool. The storage hides at night, and save/load persist block types and quantities through ES2.
 */
using UnityEngine;
using System.Collections.Generic;


public class ResourceStorage : MonoBehaviour
{
    public bool loaded_;
    public float spaceBetweenBlocks = 1.0f;
    public Block block_prefab_;
    public List<Block> block_storage_;
    public Transform gridBlockBase ;
    public GameObject[] blockContainers;
    private int number_of_rows_;
    private int number_of_cols_;

    public void Awake(){
        EventDispatcher.OnDayChangedHandler += this.dayNightHandler;
        block_storage_ = new List<Block>();
        EventDispatcher.OnNewGamePlusHandler += clear; //When leveling up, all pickedup blocks get erased.
    }

    public void init(){
        loaded_ = true;
    }

    /// <summary>
    /// The block is kept while the count is below rows times columns; otherwise it goes back to the
    /// pool.
    /// </summary>
    public void returnBlock(Block block){
        block.transform.parent = this.transform;
        if (block_storage_.Count < number_of_rows_*number_of_cols_){
            block_storage_.Add(block);
            updateBlockGrid();
        } else {        
            Pool.Instance.returnItem<Block>(block);
        }
    }

    /// <summary>
    /// Called just before a block is created: when the grid is exactly full, the oldest block at
    /// index 0 goes back to the pool to make room.
    /// </summary>
    private void checkMaximum(){
        if (block_storage_.Count == number_of_rows_*number_of_cols_){
            Block removedFirstBlock = block_storage_[0];
            block_storage_.RemoveAt(0);
            Pool.Instance.returnItem<Block>(removedFirstBlock);
        }
    }

    /// <summary>
    /// Only the part that fits in the chosen block is counted as gathered, and the rest is
    /// collected recursively. E.g. 7 units with 3 spaces left count 3 and then recurse with 4.
    /// </summary>
    public void collectResource(Resource.ResourceType resource_type, int amount){
        if (!loaded_ || amount <= 0)
            return;

        Block representative_block = null;

        foreach(var block in block_storage_){
            if (block.resource_type_ == resource_type && block.spaceLeft() > 0){
                representative_block = block;
                break;
            }
        }
        
        if (representative_block == null){ //If still null, creates new block.
            checkMaximum();
            representative_block = createBlock(resource_type);
        }

        // If the pool is empty, createBlock returns null and the amount is dropped.
        if (representative_block != null){
            int exceedingMaterial = amount - representative_block.spaceLeft();
            
            GameManager.Instance.count(Constants.kCount_Gathered, amount > representative_block.spaceLeft()? representative_block.spaceLeft(): amount);
            
            representative_block.addQuantity(amount);

            if (exceedingMaterial > 0){
                collectResource(resource_type, exceedingMaterial);
            }
            updateBlockGrid();
        }
    }

    public void popBlock(Block block){
        block_storage_.Remove(block);
        updateBlockGrid();
    }

    public void setSize(int rows, int cols){
        number_of_rows_ = rows;
        number_of_cols_ = cols;
        updateBlockContainer();
        updateBlockGrid();
    }

    public void updateBlockContainer() {
        for(int i = 0; i < blockContainers.Length; i++) {
            // Only the container whose index plus 2 equals the row count is shown, so container 0
            // serves 2 rows. With 0 rows after clear, all of them are hidden.
            blockContainers[i].SetActive(i+2 == number_of_rows_);
        }
    }

    /// <summary>
    /// Lays blocks out left to right and then upward from gridBlockBase. The column count is
    /// floored at 1 to avoid dividing by zero after clear. E.g. with 3 columns and spacing 1, block
    /// 4 sits one unit right and one row up.
    /// </summary>
    private void updateBlockGrid(){
        int row = 0;
        for (int i = 0; i < block_storage_.Count; i++){
            Vector3 gridPosition = new Vector3() {
                x = gridBlockBase.localPosition.x + (i % Mathf.Max(number_of_cols_, 1)) * (spaceBetweenBlocks),
                y =  gridBlockBase.localPosition.y + (row) * (spaceBetweenBlocks),
                z = gridBlockBase.localPosition.z,
            };
            block_storage_[i].transform.localPosition = gridPosition;
            block_storage_[i].transform.localRotation = Quaternion.identity;
            row = (i + 1) / Mathf.Max(number_of_cols_, 1);
        }
        updateBlockContainer();
    }

    /// <summary>
    /// Does not check the grid limit, so collectResource calls checkMaximum before calling this.
    /// </summary>
    private Block createBlock(Resource.ResourceType res){
        Block block_ = Pool.Instance.getItem<Block>();
        if (block_ != null){
            block_.reset();
            block_.transform.parent = this.transform;
            block_.transform.localRotation = Quaternion.identity;
            block_.transform.localPosition = Vector3.zero; //Initial position.
            block_.resource_type_ = res;
            block_.gameObject.name = res.ToString() + "_block";
            resetColour(block_);

            block_storage_.Add(block_);
            return block_;
        } else {
            Debug.LogError("The pool is empty.");
            return null;
        }
    }

    /// <summary>
    /// Grain and Mana have no colour here, so they log an error and turn black.
    /// </summary>
    private void resetColour(Block block_) {
        var sprite_ = block_.gameObject.GetComponent<SpriteRenderer>();
        switch (block_.resource_type_){
            case Resource.ResourceType.Wood: sprite_.color = Constants.kBlock_Wood_Color; break;
            case Resource.ResourceType.Stone: sprite_.color = Constants.kBlock_Stone_Color; break;
            case Resource.ResourceType.Clay: sprite_.color = Constants.kBlock_Clay_Color; break;
            case Resource.ResourceType.Cloth: sprite_.color = Constants.kBlock_Cloth_Color; break;
            case Resource.ResourceType.Hole: sprite_.color = Constants.kBlock_None_Color; break;
            default: Debug.LogError("Carring a block that shoudn't be carried"); sprite_.color = Color.black; break;
        }
    }

    /// <summary>
    /// With rows and columns at zero, returnBlock sends every block to the pool until setSize or
    /// load runs.
    /// </summary>
    public void clear(){
        loaded_ = false;
        number_of_cols_ = 0;
        number_of_rows_ = 0;

        foreach(var block in block_storage_){
            Pool.Instance.returnItem<Block>(block);
        }
        block_storage_.Clear();
        updateBlockContainer();
        updateBlockGrid();
    }
    
    /// <summary>
    /// Hides the storage when the event reports night and shows it for any other value.
    /// </summary>
    private void dayNightHandler(int dayNight){
        if (dayNight == (int)WorldManager.DayCycleType.Night){ // By default, the day is 0: so at night it's 1:
            gameObject.SetActive(false);
        }
        else{
            gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Types and quantities are written as two parallel lists in storage order, and only when there
    /// are blocks. The flag and the grid size are saved every time.
    /// </summary>
    public void save(string path){
        if (block_storage_.Count > 0){
            List<int> resources = new List<int>();
            List<int> amounts = new List<int>();      
            
            foreach (var block in block_storage_){
                resources.Add((int)block.resource_type_);
                amounts.Add(block.current_quantity_);
            }

            ES2.Save(resources, path + "?tag=block_storage_keys_");
            ES2.Save(amounts, path + "?tag=block_storage_amounts_");
        }

        ES2.Save(loaded_, path + "?tag=block_storage_loaded_");
        ES2.Save(number_of_cols_, path + "?tag=block_storage_cols_");
        ES2.Save(number_of_rows_, path + "?tag=block_storage_rows_");
    }

    /// <summary>
    /// Starts from clear(), then restores the flag and the grid size. Blocks are rebuilt only when
    /// both lists exist, each with its saved type and quantity.
    /// </summary>
    public void load(string path){
        clear(); //Clear the stuff
        loaded_ = ES2.Load<bool>(path + "?tag=block_storage_loaded_");
        number_of_cols_ = ES2.Load<int>(path + "?tag=block_storage_cols_");
        number_of_rows_ = ES2.Load<int>(path + "?tag=block_storage_rows_");

        if (ES2.Exists(path + "?tag=block_storage_keys_") && ES2.Exists(path + "?tag=block_storage_amounts_")){ //Having exceptions here is bad
            List<int> keys = ES2.LoadList<int>(path + "?tag=block_storage_keys_");
            List<int> amounts =  ES2.LoadList<int>(path + "?tag=block_storage_amounts_");

            for (int i = keys.Count - 1; i >= 0; i--){ //In order to have the blocks stacked correctly.
                var resource = (Resource.ResourceType)keys[i];
                int amount = amounts[i];
                Block block = createBlock(resource);
                block.addQuantity(amount);
            }
            updateBlockGrid();
        }
    }
}
