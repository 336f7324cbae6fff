/*
 * Holds one phase-change callback and runs it at once when changePhase is called, then clears it
 * so it fires only once.
 */
using UnityEngine;
using System;

public class BackgroundManager : MonoBehaviour
{
	public static BackgroundManager Instance;

	private Action onPhaseChangedCallback;

	public void changePhase(Action callback)
	{
		onPhaseChangedCallback = callback;
		onPhaseChangeFinished();
	}

	public void Awake()
	{
		Instance = this;
	}

	private void onPhaseChangeFinished()
	{
		if (onPhaseChangedCallback != null)
		{
			onPhaseChangedCallback();
			onPhaseChangedCallback = null;
		}
	}
}
