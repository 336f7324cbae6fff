/*
 * Base component holding the save slot number that the slot UI reads.
 */
using UnityEngine;
using UnityEngine.UI;
using LFG_50;

public class GameSlot : MonoBehaviour {
	public int slotNumber;
}
