/*
 * Plays all game audio through one persistent instance that static methods reach, and each of them
 * does nothing while no instance exists. The first instance creates one music source and seven
 * effect sources, loads a clip for every Audio value from Resources/Sounds, and throws if any
 * value lacks one. It then applies the saved sound and music switches, and later copies destroy
 * themselves. Effects take a free source or else take over the one started earliest, while music
 * runs on its own looping source with an optional two-second fade.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class SoundManager : MonoBehaviour
{
    public static readonly float AudioDelay = 0.11f; // if you have huge delay on some platform

    private static SoundManager instance;

    /// <summary>
    /// Size of the effect pool, so at most seven effects sound at once.
    /// </summary>
    private readonly int AudioSourceCount = 7;

    /// <summary>
    /// Each Audio value maps to exactly one clip; registering a value twice throws.
    /// </summary>
    private Dictionary<Audio, AudioClip> sounds = new Dictionary<Audio, AudioClip>();
    /// <summary>
    /// For each pooled source, the time its clip was set to start, used to choose which source to
    /// take over.
    /// </summary>
    private float[] timestamps;
    private AudioSource musicSource;
    private AudioSource[] soundSources;
    private bool musicFadingOut;

    private void Awake()
    {
        // instance is set before ReadGameOptions because SetSoundOn and SetMusicOn do nothing
        // without it, and the sources must exist before those setters change their volume.
        if (instance == null)
        {
            instance = this;
            AllocateAudioSources();
            LoadSoundResources();
            ReadGameOptions();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    private void ReadGameOptions()
    {
        // Switches read from GameOptions take effect through the same setters the game uses later.
        SetSoundOn(GameOptions.IsSoundOn());
        SetMusicOn(GameOptions.IsMusicOn());
    }

    private void LoadSoundResources()
    {
        RegisterSoundResource(Audio.MUSIC_LEVEL, "music_level");
        RegisterSoundResource(Audio.MUSIC_MENU, "music_menu");
        RegisterSoundResource(Audio.PLAYER_LASER, "player_laser");
        RegisterSoundResource(Audio.PLAYER_JUMP, "player_jump");
        RegisterSoundResource(Audio.PLAYER_HURT_LIGHT, "player_hurt_1");
        RegisterSoundResource(Audio.PLAYER_HURT_HARD, "player_hurt_2");
        RegisterSoundResource(Audio.GAME_OVER, "game_over");
        RegisterSoundResource(Audio.PLAYER_FALL_SWISH, "player_fall_swish");
        RegisterSoundResource(Audio.PLAYER_THUNDER_COLLECT, "player_thunder_collect");
        RegisterSoundResource(Audio.PLAYER_KEY_COLLECT, "player_key_collect");
        RegisterSoundResource(Audio.PLAYER_KEY_APPLY, "player_key_apply");
        RegisterSoundResource(Audio.LOLLY_ATTACK, "lolly_attack");
        RegisterSoundResource(Audio.LOLLY_STEP, "lolly_step");
        RegisterSoundResource(Audio.LOLLY_ROAR, "lolly_roar");
        RegisterSoundResource(Audio.LOLLY_SCREAM_SHORT_1, "lolly_scream_short_1");
        RegisterSoundResource(Audio.LOLLY_SCREAM_SHORT_2, "lolly_scream_short_2");
        RegisterSoundResource(Audio.LOLLY_SCREAM_LONG, "lolly_scream_long");
        RegisterSoundResource(Audio.LOLLY_STEAM_1, "lolly_steam_1");
        RegisterSoundResource(Audio.LOLLY_STEAM_2, "lolly_steam_2");
        RegisterSoundResource(Audio.LOLLY_TRANSFORM, "lolly_transform");
        RegisterSoundResource(Audio.LOLLY_TRANSFORM_BANG, "lolly_transform_bang");
        RegisterSoundResource(Audio.ROVER_LASER_PREPARE, "rover_laser_prepare");
        RegisterSoundResource(Audio.ROVER_LASER_START, "rover_laser_start");
        RegisterSoundResource(Audio.ROVER_LASER_BEAM, "rover_laser_beam");
        RegisterSoundResource(Audio.ROVER_ARM_MOVE, "rover_arm_move");
        RegisterSoundResource(Audio.ROVER_STEP, "rover_step");
        RegisterSoundResource(Audio.ROVER_SEE_PLAYER, "rover_see_player");
        RegisterSoundResource(Audio.ROVER_SEE_PLAYER_2, "rover_see_player_2");
        RegisterSoundResource(Audio.ROVER_PLASMA_SHOT, "rover_plasma_shot");
        RegisterSoundResource(Audio.METAL_DOOR_OPENING, "metal_door_opening");
        RegisterSoundResource(Audio.METAL_DOOR_STOP, "metal_door_stop");
        RegisterSoundResource(Audio.MAGNET_POWER_ON, "magnet_power_on");
        RegisterSoundResource(Audio.MAGNET_POWER_OFF, "magnet_power_off");
        RegisterSoundResource(Audio.EXPLOSION_1, "explosion_1");
        RegisterSoundResource(Audio.EXPLOSION_2, "explosion_2");
        RegisterSoundResource(Audio.EXPLOSION_3, "explosion_3");
        RegisterSoundResource(Audio.EXPLOSION_4, "explosion_4");
        RegisterSoundResource(Audio.EXPLOSION_5, "explosion_5");
        RegisterSoundResource(Audio.ROPE_BREAK, "rope_break");
        RegisterSoundResource(Audio.WOOD_BOX_BREAK, "wood_box_break");
        RegisterSoundResource(Audio.WOOD_BOX_FACTORY_STEAM, "box_factory_steam");
        RegisterSoundResource(Audio.WOOD_BOX_FACTORY_BEEP, "box_factory_beep");
        RegisterSoundResource(Audio.TURRET_LASER_SHOOT, "turret_laser_shot");
        RegisterSoundResource(Audio.POWER_BUTTON, "power_button");
        RegisterSoundResource(Audio.SPRING_BUTTON, "spring_button");
        RegisterSoundResource(Audio.ELECTRICITY_POWER_ON, "electricity_power_on");
        RegisterSoundResource(Audio.CONNECTOR_BEEP, "connector_beep");
        RegisterSoundResource(Audio.GAME_COMPLETE_LONG, "level_complete_long");
        RegisterSoundResource(Audio.GAME_COMPLETE_SHORT, "level_complete_short");
        RegisterSoundResource(Audio.UI_BUTTON_CLICK, "ui_button_click");
        CheckEverythingLoaded();
    }

    private void CheckEverythingLoaded()
    {
        // Starts from every Audio value and removes the loaded ones; any values left, such as a
        // new value with no RegisterSoundResource line, are named in the thrown message.
        Array all = Enum.GetValues(typeof(Audio));
        HashSet<Audio> loadedResources = new HashSet<Audio>();

        foreach (Audio item in all)
        {
            loadedResources.Add(item);
        }

        foreach (Audio loadedItem in sounds.Keys)
        {
            loadedResources.Remove(loadedItem);
        }

        if (loadedResources.Count > 0)
        {
            string message = "No sound resources for item(s):";
            foreach (Audio item in loadedResources)
            {
                message = message + " " + item;
            }

            throw new Exception(message);
        }
    }

    private void RegisterSoundResource(Audio item, string name)
    {
        // Clips are looked up in a Resources folder as Sounds/name; a missing clip or a repeated
        // item throws and stops the load.
        string path = "Sounds/" + name;
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip)
        {
            if (sounds.ContainsKey(item))
            {
                throw new Exception("Sound dictionary already contains item " + item);
            }
            else
            {
                sounds.Add(item, clip);
            }
        }
        else
        {
            throw new Exception("Failed lo load audo: " + name + " as " + item);
        }
    }

    private void AllocateAudioSources()
    {
        // Music gets its own source, so effects can never take it over.
        musicSource = gameObject.AddComponent<AudioSource>();

        soundSources = new AudioSource[AudioSourceCount];
        timestamps = new float[AudioSourceCount];
        for (int i = 0; i < AudioSourceCount; i++)
        {
            soundSources[i] = gameObject.AddComponent<AudioSource>();
            // Pooled sources stay silent until Play assigns a clip; all timestamps start at 0.
            soundSources[i].playOnAwake = false;
        }
    }

    private void Stop(Audio item)
    {
        AudioClip clip = null;
        sounds.TryGetValue(item, out clip);

        if (clip)
        {
            // Matches by clip name and stops only the first playing match, so two copies of one
            // looping effect need two calls.
            foreach (AudioSource source in soundSources)
            {
                if (source.isPlaying && source.clip != null && source.clip.name.Equals(clip.name))
                {
                    source.Stop();
                    source.clip = null;
                    break;
                }
            }
        }
    }

    private void Play(Audio item, bool looping, float delay, float pitch)
    {
        // When all seven sources are busy, the earliest-started sound is cut, a looping one
        // included: with starts at 1.0 and 4.0 s, the 1.0 one goes first.
        int freeIndex = FindFreeAudioSourceIndex();
        if (freeIndex < 0)
        {
            freeIndex = FindOldestAudioSourceIndex();
        }

        AudioSource source = soundSources[freeIndex];

        AudioClip clip = null;
        // An item without a clip leaves the chosen source untouched.
        sounds.TryGetValue(item, out clip);

        if (clip)
        {
            source.clip = clip;
            source.loop = looping;
            // Pitch is set on every play, so a source reused after PlayOnceWithPitch does not keep
            // the old pitch.
            source.pitch = pitch;
            if (delay > 0)
            {
                source.PlayDelayed(delay);
            }
            else
            {
                source.Play();
            }

            // A delayed sound counts as starting when its delay ends, so it is taken over later
            // than one started now.
            timestamps[freeIndex] = Time.time + delay;
        }
    }

    private void PlayBackgroundMusic(Audio item)
    {
        AudioClip clip = null;
        sounds.TryGetValue(item, out clip);

        if (clip)
        {
            // A running fade-out ends here, so it neither fades nor clears the track asked for.
            musicFadingOut = false;
            // Asking for the track already loaded leaves it playing from where it is instead of
            // restarting it.
            if (musicSource.clip != null && clip != null && musicSource.clip.name.Equals(clip.name))
            {
                return;
            }

            musicSource.clip = clip;
            musicSource.loop = true;
            musicSource.Play();
        }
    }

    private void StopBackgroundMusic()
    {
        musicSource.Stop();
        // Clearing the clip lets a later PlayMusic with the same track start it again.
        musicSource.clip = null;
    }

    private void FadeOutBackgroundMusic()
    {
        // Only one fade runs at a time, and only for a track that is actually playing.
        if (!musicFadingOut && musicSource.clip != null && musicSource.isPlaying)
        {
            StartCoroutine(MusicFadeOut());
        }
    }

    private IEnumerator MusicFadeOut()
    {
        musicFadingOut = true;

        float factor = 1;
        // The starting volume is the 0 or 1 that SetMusicOn set, so a muted track fades from
        // silence.
        float initialVolume = musicSource.volume;
        while (factor > 0 && musicFadingOut)
        {
            // The factor drops by half the frame time, so the fade lasts about two seconds at any
            // frame rate; at 60 fps it falls by about 0.0083 a frame.
            factor -= Time.deltaTime / 2;
            musicSource.volume = initialVolume * factor;
            yield return null;
        }

        // A fade ended by PlayMusic keeps the new track. The volume is given back either way (the
        // cleared clip is silent), so the next track plays at the volume SetMusicOn set.
        if (musicFadingOut)
        {
            musicSource.clip = null;
        }
        musicSource.volume = initialVolume;

        musicFadingOut = false;
    }

    private int FindOldestAudioSourceIndex()
    {
        // The smallest timestamp wins; ties keep the lowest index.
        int result = 0;
        float min = timestamps[0];

        for (int i = 0; i < timestamps.Length; i++)
        {
            if (timestamps[i] < min)
            {
                min = timestamps[i];
                result = i;
            }
        }

        return result;
    }

    private int FindFreeAudioSourceIndex()
    {
        // Returns the first source not playing, or -1 when all seven are busy.
        for (int i = 0; i < soundSources.Length; i++)
        {
            if (!soundSources[i].isPlaying)
            {
                return i;
            }
        }

        return -1;
    }

    public static void StopSound(Audio clip)
    {
        if (instance)
        {
            instance.Stop(clip);
        }
    }

    public static void PlayOnce(Audio clip)
    {
        if (instance)
        {
            // Plays at normal pitch with no delay; the other Play wrappers differ only in looping,
            // delay or pitch.
            instance.Play(clip, false, 0, 1);
        }
    }

    public static void PlayOnceWithPitch(Audio clip, float pitch)
    {
        if (instance)
        {
            instance.Play(clip, false, 0, pitch);
        }
    }

    public static void PlayOnceDelayed(Audio clip, float delay)
    {
        if (instance)
        {
            instance.Play(clip, false, delay, 1);
        }
    }

    public static void PlayLooping(Audio clip)
    {
        if (instance)
        {
            // A looping effect keeps its source until StopSound, or until Play takes it over as
            // the oldest.
            instance.Play(clip, true, 0, 1);
        }
    }

    public static void PlayMusic(Audio clip)
    {
        if (instance)
        {
            instance.PlayBackgroundMusic(clip);
        }
    }

    public static void StopMusic()
    {
        if (instance)
        {
            instance.StopBackgroundMusic();
        }
    }

    public static void StopMusicSlowly()
    {
        if (instance)
        {
            instance.FadeOutBackgroundMusic();
        }
    }

    public static void SetSoundOn(bool on)
    {
        if (instance)
        {
            foreach (AudioSource soundSource in instance.soundSources)
            {
                // Volume is only 0 or 1; music volume is left to SetMusicOn.
                soundSource.volume = (on ? 1 : 0);
            }
        }
    }

    public static void SetMusicOn(bool on)
    {
        if (instance)
        {
            // Only the music source changes; effect volumes are left to SetSoundOn.
            instance.musicSource.volume = (on ? 1 : 0);
        }
    }
}
