using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton for music, sound effects and the settings panel; it is set in Awake so that
/// Level, Level_UI and Level_Field can reach it in Start.
/// </summary>
public class Audio_Setting : MonoBehaviour
{
    public static Audio_Setting Instance;

    [SerializeField] private Level_Machine _level_Machine;

    [SerializeField] private AudioSource _music_Source;
    [SerializeField] private List<AudioSource> _fx_Sources;

    [SerializeField] private GameObject _setting_Panel;

    public GameObject Setting_Panel
    {
        get { return _setting_Panel; }
        set { _setting_Panel = value; }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Button_Setting_Level(bool status)
    {
        _setting_Panel.SetActive(status);
    }

    /// <summary>
    /// menu: Music_Clip_Menu[id]; else loop: the level's Music_Clip_Level[id]; else Music_Clip_Complete[id]
    /// (0 win, 1 lose).
    /// </summary>
    public void Play_Music_Sound(int id, bool loop, bool menu)
    {
        if (menu)
            _music_Source.clip = _level_Machine.Music_Clip_Menu[id];
        else if (loop)
            _music_Source.clip = _level_Machine.Music_Clip_Level[id];
        else
            _music_Source.clip = _level_Machine.Music_Clip_Complete[id];

        _music_Source.loop = loop;
        _music_Source.Play();
    }

    public void Play_FX_Menu(int id)
    {
        _fx_Sources[0].clip = _level_Machine.FX_Clip_Menu[id];
        _fx_Sources[0].Play();
    }

    /// <summary>
    /// Plays on its own source, over the music.
    /// </summary>
    public void Play_FX_Level(int id, int source)
    {
        _fx_Sources[source].clip = _level_Machine.FX_Clip_Level[id];
        _fx_Sources[source].Play();
    }
}
