/*
 * Holds the level's score and its win and lose screens, shared through the static Instance set in
 * Awake. Every point goes through the Score setter, which updates the counter text and opens the
 * win screen once the score reaches the Level_Machine goal. Winning raises the stored level and
 * goal and moves the music and background indices on. Both outcomes save those asset values under
 * keys for the current profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level_UI : MonoBehaviour
{
    public static Level_UI Instance;

    [SerializeField] private Level_Machine _level_Machine;

    private Audio_Setting _audio_Setting;

    [SerializeField] private Text _text_Score;
    [SerializeField] private Text _text_Level_Win;
    [SerializeField] private Text _text_Level_Loose;

    [SerializeField] private GameObject _win_Panel;
    [SerializeField] private GameObject _loose_Panel;

    [SerializeField] private int _score;

    [SerializeField] private Animator _animator_FadeOut;

    #region Getter|Setter
    public GameObject Win_Panel
    {
        get {return _win_Panel; }
        set { _win_Panel = value; }
    }
    public GameObject Loose_Panel
    {
        get { return _loose_Panel; }
        set { _loose_Panel = value; }
    }
    public Animator Animator_FadeOut
    {
        get { return _animator_FadeOut; }
        set { _animator_FadeOut = value; }
    }
    /// <summary>
    /// Once the win panel is showing, more points are stored but neither displayed nor checked, so
    /// a batch of clears triggers the win only once.
    /// </summary>
    public int Score
    {
        get{return _score;}
        set{

        _score = value;
        if (!_win_Panel.activeSelf)
            {
                if (value >= _level_Machine.Destroy_block)
                {
                    Show_Panel_Win();
                }else
                    if(value < _level_Machine.Destroy_block)
                {
                    _text_Score.text = _score + "/" + _level_Machine.Destroy_block;
                }
           }
        }
    }
    #endregion

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _audio_Setting = Audio_Setting.Instance;
    }

    private void Show_Panel_Win()
    {
        _audio_Setting.Play_Music_Sound(0, false, false);
        _animator_FadeOut.SetTrigger("FadeOut");

        _text_Score.text = _score + "/" + _level_Machine.Destroy_block;
        _text_Level_Win.text = _level_Machine.Level + "/" + 200;

        // The goal and level change after the win text is written, so the panel shows the level
        // just finished: level 3 with goal 40 becomes level 4 with goal 50.
        _level_Machine.Destroy_block += 10;
        _level_Machine.Level++;

        // Wraps to 0 after the last index: with six level clips, Music_Count runs 0 to 5 and then
        // returns to 0.
        if (_level_Machine.Music_Count >= _level_Machine.Music_Clip_Level.Count-1)
        {
            _level_Machine.Music_Count = 0;
        }else
            _level_Machine.Music_Count++;

        if(_level_Machine.Background_count >= _level_Machine.Background.Count - 1)
        {
            _level_Machine.Background_count = 0;
        }else
            _level_Machine.Background_count++;

        Save_Auto();
        Win_Panel.SetActive(true);
    }

    public void Show_Panel_Loose()
    {
        _audio_Setting.Play_Music_Sound(1, false, false);
        _animator_FadeOut.SetTrigger("FadeOut");
        _text_Level_Loose.text = _level_Machine.Level + "/" + 200;

        Save_Auto();
        Loose_Panel.SetActive(true);
    }
    /// <summary>
    /// Each key ends with the current profile number; profile 2 writes Level2, Destroy_Block2, BG2
    /// and Music2.
    /// </summary>
    private void Save_Auto()
    {
        Save_Load.SetInt("Level" + Save_Load.GetInt("CurrentProfile"), _level_Machine.Level);
        Save_Load.SetInt("Destroy_Block" + Save_Load.GetInt("CurrentProfile"), _level_Machine.Destroy_block);
        
        Save_Load.SetInt("BG" + Save_Load.GetInt("CurrentProfile"), _level_Machine.Background_count);

        Save_Load.SetInt("Music" + Save_Load.GetInt("CurrentProfile"), _level_Machine.Music_Count);
    }

    public void Show_Setting_Level()
    {
        _audio_Setting.Play_FX_Menu(0);
        _audio_Setting.Button_Setting_Level(true);
    }
}
