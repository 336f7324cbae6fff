/*
 * Mutable integer coordinate pair, shared by reference since it's a class.
 */
using UnityEngine;

public class Vector2_Int {

	public int x_, y_;

	public Vector2_Int() {}

	public Vector2_Int(int x, int y) {
		x_ = x;
		y_ = y;
	}
}
