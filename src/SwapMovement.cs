/*
 * Swaps two grid items between their parent squares and animates both into place. init stores the
 * pair. doSwap reparents the items at once, points each Square at its new item, picks a direction,
 * and starts two linear tweens to local (0,0) lasting kSwap_Duration (0.2 s), tagged 1 and 2.
 * onTweenCompleted marks each tag as done. Only when both are done does it snap the positions and
 * pass the direction to the caller's callback. An exit-game event during a swap cancels the
 * tweens, drops the callback and destroys the component.
 */
using System;
using System.Collections;
using UnityEngine;

public class SwapMovement : MonoBehaviour
{
		public Item item_1_;
		public Item item_2_;

		private bool item_1_synced_;
		private bool item_2_synced_;

		private int direction_;

		private Action<int> callback_;

		public void init(Item item1, Item item2)
		{
			item_1_ = item1;
			item_2_ = item2;

			// The flags start as done; doSwap clears both, and each tween completion sets one
			// back.
			item_1_synced_ = true;
			item_2_synced_ = true;
		}

		public void doSwap(Action<int> callback = null)
		{
			callback_ = callback;

			// Setting Transform.parent keeps the world position, so each item stays where it was
			// and the tween carries it visually into its new square.
			Transform temp = item_1_.transform.parent;

			item_1_.transform.parent = item_2_.transform.parent;
			item_2_.transform.parent = temp;

			item_1_.transform.parent.GetComponent<Square>().item_ = item_1_;
			item_2_.transform.parent.GetComponent<Square>().item_ = item_2_;


			float item1_dist_to_wall = Mathf.Abs(item_1_.transform.position.x - WorldManager.Instance.right_side_.position.x);
			float item2_dist_to_wall = Mathf.Abs(item_1_.transform.position.x - WorldManager.Instance.left_side_.position.x);

			// Both distances are measured from item_1_. For example, with right_side_ at x=5,
			// left_side_ at x=-5 and item_1_ at x=2, the distances are 3 and 7, so 3 >= 7 fails
			// and direction_ is 1.
			direction_ = item1_dist_to_wall >= item2_dist_to_wall? -1 : 1;

			item_1_synced_ = false;
			item_2_synced_ = false;

			EventDispatcher.OnExitGameHandler += OnExitGameHandler;

			Hashtable hashTable = new Hashtable();
			hashTable.Add(Constants.kTweenparam_Time, Constants.kSwap_Duration);
			hashTable.Add(Constants.kTweenparam_IsLocal, true);
			hashTable.Add (Constants.kTweenparam_PosX, Vector3.zero.x);
			hashTable.Add (Constants.kTweenparam_PosY, Vector3.zero.y);
			hashTable.Add(Constants.kTweenparam_OnComplete_Target, gameObject);
			hashTable.Add(Constants.kTweenparam_OnComplete_Callback, "onTweenCompleted");
			// The tag tells onTweenCompleted which item finished; the second MoveTo call changes
			// it to 2.
			hashTable.Add(Constants.kTweenparam_OnComplete_params, 1);
			hashTable.Add (Constants.kTweenparam_EaseType, iTween.EaseType.linear);

			iTween.MoveTo(item_1_.gameObject, hashTable);
			hashTable[Constants.kTweenparam_OnComplete_params] = 2;
			iTween.MoveTo(item_2_.gameObject, hashTable);
		}

		void OnExitGameHandler ()
		{
			// Clearing the callback before stopping the tweens keeps the caller from receiving a
			// direction for an abandoned swap.
			callback_ = null;
			iTween.Stop(item_1_.gameObject);
			iTween.Stop(item_2_.gameObject);
			item_1_.gameObject.GetComponent<Transform>().localPosition = Vector3.zero;
			item_2_.gameObject.GetComponent<Transform>().localPosition = Vector3.zero;
			EventDispatcher.OnExitGameHandler -= OnExitGameHandler;
			Destroy(this);
		}

		void OnDestroy()
		{
			EventDispatcher.OnExitGameHandler -= OnExitGameHandler;
		}

		/// <summary>
		/// The two completions may arrive in either order. The callback runs once, on whichever
		/// completion sets the second flag.
		/// </summary>
		private void onTweenCompleted(int item_synced)
		{
			if (item_synced == 1)
			{
				item_1_synced_ = true;
			}
			
			if (item_synced == 2)
			{
				item_2_synced_ = true;
			}

			if (item_1_synced_ && item_2_synced_)
			{
				item_1_.transform.localPosition = Vector3.zero;
				item_2_.transform.localPosition = Vector3.zero;

				if (callback_!= null)
				{
					callback_(direction_);
				}
			}
		}
}
