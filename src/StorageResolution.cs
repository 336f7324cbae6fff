/*
 * Serializable grid size given as a row and column count.
 */
using UnityEngine;
using System;

[Serializable]
public struct StorageResolution {
	public int rows_;
	public int cols_;
}
