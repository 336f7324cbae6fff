/*
 * Drives a durability bar and a row of item-level icons; each property setter stores its value and
 * refreshes the UI at once.
 */
using UnityEngine.UI;
using UnityEngine;

public class DurabilityController : MonoBehaviour {

	public Image DurabilityBar;

	public Image[] ItemEquiped; 
	
	[Range(0f,1f)]
	[Tooltip("How much the durability bar should be filled")]
	[SerializeField] private float _fillAmount;

	[Tooltip("Which item level is active")]
	[Range(0,2)]
	[SerializeField] private int _itemLevel;

	public float fillAmount
	{
		get
		{
			return _fillAmount;
		}
		set
		{
			// Assigning the serialized fields directly, as the Inspector does, skips these
			// refreshes.
			_fillAmount = value;
			updateDurability();
		}
	}

	public int itemLevel
	{
		get
		{
			return _itemLevel;
		}
		set
		{
			_itemLevel = value;
			updateItemEquiped();
		}
	}


	void updateDurability()
	{
		DurabilityBar.fillAmount = _fillAmount;
	}

	void updateItemEquiped()
	{
		// Only the icon whose index equals _itemLevel is shown. With level 1 and three icons,
		// icons 0 and 2 are hidden, and a level past the array end hides them all.
		int i = 0;
		foreach(Image Item in ItemEquiped)
		{
			if(i == _itemLevel)
			{
				Item.gameObject.SetActive(true);
			}
			else
			{
				Item.gameObject.SetActive(false);
			}
			i++;
		}
	}

}
