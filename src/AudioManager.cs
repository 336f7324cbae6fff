/*
 * Plays music on one source and sound effects across a pool of sources, and stores both volumes in
 * PlayerPrefs. Awake registers the static instance and restores the saved volumes through
 * setVolume, which writes them back again. A music clip can carry a callback: play records it, and
 * Update checks the playback position each frame and fires the callback once when the clip nears
 * its end. Callers use this to chain a one-shot intro into a looping track. Each effect takes the
 * first idle pool source, or else cuts off the first one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static AudioManager Instance;

    public AudioClip day_music_;
    public AudioClip night_music_1_;
    public AudioClip night_music_2_;
    public AudioClip dragon_music_1_;
    public AudioClip dragon_music_2_;

    // SOUND FX
    public AudioClip fx_tile_click;
    public AudioClip fx_match;
    public AudioClip fx_enemy_blunt_hit;
    public AudioClip fx_enemy_blunt_kill;
    public AudioClip fx_player_blunt_hit;
    public AudioClip fx_player_blunt_kill;
    public AudioClip fx_enemy_slash_hit;
    public AudioClip fx_enemy_slash_kill;
    public AudioClip fx_hammer;
    public AudioClip fx_blockup;
    public AudioClip fx_blockdown;
    public AudioClip fx_die;
    public AudioClip fx_shoot;
    public AudioClip fx_open;
    public AudioClip fx_heal;
    public AudioClip fx_bomb;
    public AudioClip fx_equip;
    public AudioClip fx_teleport;
    public AudioClip fx_tile_explode;
    public AudioClip fx_wing;
    public AudioClip fx_haste;
    public AudioClip fx_reset;
    public AudioClip fx_phase_change;
    public AudioClip fx_freeze;
    public AudioClip fx_levelup;

    public AudioClip fx_dragon_land;
    public AudioClip fx_dragon_roar;
    public AudioClip fx_shoot_fire;
    public AudioClip fx_explode_fire;
    public AudioClip fx_ice;
    public AudioClip fx_fire;
    public AudioClip fx_segment_explode;
    public AudioClip fx_dragon_explode;

    public AudioClip fx_lich_spell;
    public AudioClip fx_lich_materialize;
    public AudioClip fx_lich_desmaterialize;

    public AudioClip fx_menu_advance;
    public AudioClip fx_menu_back;

    public enum Channel {
        Music,
        Sound
    }

    /// <summary>
    /// music_channel_ holds one clip at a time, and sound_channels_ is the effects pool; setVolume
    /// and getVolume read element 0 of the pool.
    /// </summary>
    public AudioSource music_channel_;
    public AudioSource sound_channel_;
    public List<AudioSource> sound_channels_;
    /// <summary>
    /// Invoked once by Update when the current music clip ends; it is armed only when play was
    /// given a callback.
    /// </summary>
    private System.Action on_Music_ended_;
    private bool playing_Music_ = false;

    /// <summary>
    /// End detection fires this many seconds before the clip length, so a 120 s clip triggers at
    /// 119.99 s.
    /// </summary>
    private float trackLengthMargin = 0.01f;

    public void Awake()
    {
        Instance = this;
        // Both volumes default to 1.0 when nothing is saved; setVolume clamps them and writes them
        // back to PlayerPrefs.
        setVolume(Channel.Music, PlayerPrefs.GetFloat(Constants.kVolume_Music, 1.0f));
        setVolume(Channel.Sound, PlayerPrefs.GetFloat(Constants.kVolume_FX, 1.0f));
    }

    private void Update()
    {
        if (playing_Music_ && music_channel_.time >= music_channel_.clip.length - trackLengthMargin)
        {
            // The flag is cleared before the callback runs because the callback may call play,
            // which sets the flag anew; clearing it afterwards would undo that.
            playing_Music_ = false;
            if (on_Music_ended_ != null)
            {
                on_Music_ended_();
            }
        }
    }

    public void play(Channel channel, AudioClip clip, System.Action on_ended = null, bool loop = false, float delay = 0f)
    {
        if (channel == Channel.Music)
        {
            // Asking for the clip already assigned does nothing, so the track is not restarted and
            // the new loop setting and callback are ignored.
            if (music_channel_.clip != clip)
            {
                music_channel_.clip = clip;
                music_channel_.loop = loop;
                music_channel_.PlayDelayed(delay);
                // Tracking is on only with a callback, so music played without one is never
                // watched by Update.
                playing_Music_ = (on_ended != null ? true : false);
                on_Music_ended_ = on_ended;
            }
        }
        else if (clip != null)
        {
            // Find Unused Source
            bool bFound = false;

            // A source counts as free when it has no clip, has passed its clip length, or is not
            // playing, which includes paused sources. The first free source in list order is
            // reused.
            foreach (AudioSource source in sound_channels_)
            {
                if (source.clip == null || source.time >= source.clip.length || !source.isPlaying)
                {
                    source.clip = clip;
                    source.loop = loop;
                    // Stopping first resets a source that may be paused or finished before the
                    // delayed start.
                    source.Stop();
                    source.PlayDelayed(delay);
                    bFound = true;
                    break;
                }
            }

            // If not found, stop the first one and play it
            if (!bFound)
            {
                // When every source is busy, the first one is cut off; this path starts at once
                // and takes no delay.
                sound_channels_[0].Stop();
                sound_channels_[0].clip = clip;
                sound_channels_[0].loop = loop;
                sound_channels_[0].Play();
            }
        }
    }

    public void stop(Channel channel)
    {
        if (channel == Channel.Music)
        {
            music_channel_.Stop();
            playing_Music_ = false;
            on_Music_ended_ = null;
            // Clearing the clip lets a later play of the same clip start again, since play skips a
            // clip that is already assigned.
            music_channel_.clip = null;
        }
        else
        {
            foreach (AudioSource source in sound_channels_)
                source.Stop();
        }
    }

    public void pause(Channel channel)
    {
        if (channel == Channel.Music)
            music_channel_.Pause();
        else
        {
            foreach (AudioSource source in sound_channels_)
                source.Pause();
        }
    }

    public void unPause(Channel channel)
    {
        // Play resumes the music from the paused position; on a stopped source it starts over.
        // UnPause resumes only the effect sources that were paused.
        if (channel == Channel.Music)
            music_channel_.Play();
        else
        {
            foreach (AudioSource source in sound_channels_)
                source.UnPause();
        }
    }

    public void setVolume(Channel channel, float volume = 1f)
    {
        // Out-of-range input is pinned, so 1.4 becomes 1 and -0.2 becomes 0.
        volume = Mathf.Clamp(volume, 0, 1);

        if (channel == Channel.Music)
        {
            music_channel_.volume = volume;
            PlayerPrefs.SetFloat(Constants.kVolume_Music, music_channel_.volume);
        }
        else
        {
            foreach (AudioSource source in sound_channels_)
                source.volume = volume;

            // The first source is saved because the loop has just given every source the same
            // value.
            PlayerPrefs.SetFloat(Constants.kVolume_FX, sound_channels_[0].volume);
        }
    }

    public float getVolume(Channel channel)
    {
        if (channel == Channel.Music)
            return music_channel_.volume;
        else
            return sound_channels_ [0].volume;
	}

	/// <summary>
	/// Handlers for UI Slider events; the slider value still passes through the clamp in setVolume.
	/// </summary>
	public void setMusicVolume( Slider slider )
	{
		setVolume (Channel.Music, slider.value);
	}

	public void setFXVolume( Slider slider )
	{
		setVolume (Channel.Sound, slider.value);
	}
}
