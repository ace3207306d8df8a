/*
 * Static sound player. Init stores the AudioSource and creates the clip table, LoadSound registers
 * clips by type, and PlaySound plays a clip once when sound is enabled in the user options.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class SoundData
{
    public AudioClip Clip;
    public SoundType Type;
}

public class SoundManager
{
    private static Dictionary<SoundType, AudioClip> _sounds;
    private static AudioSource _source;


    public static void Init(AudioSource source)
    {
        _source = source;
        _sounds = new Dictionary<SoundType, AudioClip>();
    }

    public static void LoadSound(SoundData data)
    {
        // Init must run first; registering the same type twice throws from Dictionary.Add.
        _sounds.Add(data.Type, data.Clip);
    }

    public static void PlaySound(SoundType type)
    {
        // Does nothing before Init, after Clear, with sound turned off, or for a type that was
        // never registered.
        if (_source != null && UserDataHolder.Options.Sound && _sounds.ContainsKey(type))
        {
            _source.PlayOneShot(_sounds[type]);
        }
    }
    
    
    public static void PlayComboSound(int tone)
    {
        SoundType type;
        // Tones 0 to 5 map to combo sounds 01 to 06, so tone 3 plays game_combo_04; any other
        // value falls back to 01.
        switch (tone)
        {
            case 0:
                type = SoundType.game_combo_01;
                break;
            case 1:
                type = SoundType.game_combo_02;
                break;
            case 2:
                type = SoundType.game_combo_03;
                break;
            case 3:
                type = SoundType.game_combo_04;
                break;
            case 4:
                type = SoundType.game_combo_05;
                break;
            case 5:
                type = SoundType.game_combo_06;
                break;
            default:
                type = SoundType.game_combo_01;
                break;
        }


        PlaySound(type);
    }

    public static void Clear()
    {
        _source = null;
        if (_sounds != null) _sounds.Clear();
    }
}
