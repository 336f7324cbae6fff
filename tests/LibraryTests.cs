/*
 * Checks the support code the game builds on, each test in its own fresh host. It covers ES2
 * saving and loading of an AudioClip and a Sprite, MonsterFactory lookup by type including a
 * missing type, the background phase callback, and the Singleton base through the empty Keeper
 * subclass.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The one small subclass a caller of Singleton would write.</summary>
public class Keeper : Singleton<Keeper> { }

public class LibraryTests
{
	[Fact]
	public void ClipAndSpriteComeBackFromTheirSaves()
	{
		Play.Start("library-es2");
		// Three samples of two channels take six floats, interleaved.
		AudioClip clip = AudioClip.Create("theme", 3, 2, 8000, false);
		clip.SetData(new float[] { 0.5f, -0.25f, 1, 0, -1, 0.125f }, 0);
		Sprite sprite = Sprite.Create(new Texture2D(64, 32), new Rect(16, 8, 32, 16), new Vector2(0.25f, 0.75f), 16);
		sprite.name = "hero";
		ES2.Save(clip, "assets?tag=clip");
		ES2.Save(sprite, "assets?tag=sprite");

		AudioClip loadedClip = ES2.Load<AudioClip>("assets?tag=clip");
		Assert.Equal(("theme", 3, 2, 8000), (loadedClip.name, loadedClip.samples, loadedClip.channels, loadedClip.frequency));
		float[] data = new float[6];
		loadedClip.GetData(data, 0);
		Assert.Equal(new float[] { 0.5f, -0.25f, 1, 0, -1, 0.125f }, data);
		Sprite loaded = ES2.Load<Sprite>("assets?tag=sprite");
		Assert.Equal((64, 32), (loaded.texture.width, loaded.texture.height));
		Assert.Equal(new Rect(16, 8, 32, 16), loaded.rect);
		// Sprite.Create takes a normalized pivot, but the loaded sprite reports it in pixels: 0.25
		// × 32 = 8 and 0.75 × 16 = 12.
		Assert.Equal(new Vector2(8, 12), loaded.pivot);
		Assert.Equal((16f, "hero"), (loaded.pixelsPerUnit, loaded.name));
	}

	[Fact]
	public void SceneFactoryGivesItsPrefabAndBackgroundCallsBackOnce()
	{
		Host host = Play.Start("library-parts");
		GameObject lich = MonsterFactory.Instance.getMonsterPrefab(Monster.MonsterType.Lich);
		Assert.Equal(Monster.MonsterType.Lich, lich.GetComponent<Monster>().type_);
		Assert.Contains(lich.GetComponent<Monster>(), MonsterFactory.Instance.monster_factory_);

		int calls = 0;
		// The callback must run exactly once within a second.
		BackgroundManager.Instance.changePhase(() => calls++);
		host.Run("wait 1");
		Assert.Equal(1, calls);
	}

	[Fact]
	public void FactoryWithoutTheTypeGivesNullAndAnError()
	{
		Play.Start("library-lacks");
		// Error output is captured and put back in finally, so a failing assert still restores
		// stderr.
		TextWriter stderr = Console.Error;
		StringWriter errors = new StringWriter();
		Console.SetError(errors);
		try
		{
			// This scene's factory has no Dragon prefab.
			Assert.Null(MonsterFactory.Instance.getMonsterPrefab(Monster.MonsterType.Dragon));
		}
		finally
		{
			Console.SetError(stderr);
		}
		Assert.Contains("No monster of type Dragon was found", errors.ToString());
	}

	[Fact]
	public void SingletonFindsOrMakesItsOneAndLaterCopiesGo()
	{
		Host host = Play.Start("library-singleton");
		// The scene's T, read (as from another object's Awake) before its own Awake, stays the one.
		Engine.BeginLoad();
		Keeper first = new GameObject("keeper").AddComponent<Keeper>();
		Assert.Same(first, Keeper.Instance);
		Engine.EndLoad();
		// A second Keeper added later is destroyed by the next frame, while the first survives and
		// stays the instance.
		Keeper copy = new GameObject("copy").AddComponent<Keeper>();
		host.Run("wait 0.1");
		Assert.False(copy);
		Assert.True(first);
		Assert.Same(first, Keeper.Instance);

		// Once the instance is gone, reading Instance makes a new hidden one that is not saved,
		// and later reads return that same one.
		UnityEngine.Object.DestroyImmediate(first.gameObject);
		Keeper made = Keeper.Instance;
		Assert.True(made);
		Assert.Equal(HideFlags.HideAndDontSave, made.gameObject.hideFlags);
		Assert.Same(made, Keeper.Instance);
	}
}
