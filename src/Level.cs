/*
 * Builds each level by resetting the UI, starting music and instantiating a fresh field prefab as
 * a child, then setting its fall speed, colour count and background from the scene machine. When
 * the machine's level is 201, it fades out and returns to scene 1 instead. Start caches the audio
 * and fade singletons, which later loads and the menu path depend on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
    [SerializeField]
    private Level_Machine _scene_Machine;
    [SerializeField]
    private Level_Field _pref_level_Field;
    [SerializeField]
    private Level_UI _level_UI;
    [SerializeField]
    private float _fall_Speed = 4.3f;

    private Level_Field _level_Field;
    private Fade_Screen _fade_Screen;
    private Audio_Setting _audio_Setting;

    void Start()
    {
        _audio_Setting = Audio_Setting.Instance;
        _fade_Screen = Fade_Screen.Instance;
        Load_Level();
    }

    public void Button_Next_Level()
    {
        // Expects a field from an earlier load; the old one is removed so each load leaves one
        // field under this object.
        Destroy(_level_Field.gameObject);
        Load_Level();
    }

    private void Load_Level()
    {
        // Only exactly 201 goes to the menu; any other value, even above 201, builds a field.
        if (_scene_Machine.Level != 201)
        {
            if (_level_UI.Win_Panel.activeSelf)
                _level_UI.Win_Panel.SetActive(false);
            if (_level_UI.Loose_Panel.activeSelf)
                _level_UI.Loose_Panel.SetActive(false);
            _level_UI.Score = 0;
            _level_UI.Animator_FadeOut.SetTrigger("Fade");
            _audio_Setting.Play_Music_Sound(_scene_Machine.Music_Count, true, false);
            _level_Field = Instantiate(_pref_level_Field, transform);
            _level_Field.fallSpeed = _fall_Speed;

            // All three level ranges set four colours.
            if (_scene_Machine.Level < 50)
            _level_Field.colorCount = 4;
            if (_scene_Machine.Level >= 50 && _scene_Machine.Level < 150)
                _level_Field.colorCount = 4;
                
            
            if (_scene_Machine.Level >= 150)
                _level_Field.colorCount = 4;
                

            // Background_count picks the sprite shown on the object tagged LevelUI.
            GameObject.FindGameObjectWithTag("LevelUI").GetComponent<Image>().sprite = _scene_Machine.Background[_scene_Machine.Background_count];
        }
        else
            Load_Main_Menu();
    }

    public void Load_Main_Menu()
    {
        StartCoroutine(Load_Main_Menu_Delay());

        if (_scene_Machine.Level >= 201)
            Save_Load.SetInt("Cub" + Save_Load.GetInt("CurrentProfile"), 1);
    }

    IEnumerator Load_Main_Menu_Delay()
    {
        _fade_Screen.FadeOut_Fade_Save();
        // Gives the fade three seconds, then switches to music 0 and loads scene index 1.
        yield return new WaitForSeconds(3);

        _audio_Setting.Play_Music_Sound(0, true, true);
        SceneManager.LoadScene(1);

        StopCoroutine(Load_Main_Menu_Delay());
    }
}//Level
