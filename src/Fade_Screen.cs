using UnityEngine;

/// <summary>
/// Scene singleton for the screen fade; it is set in Awake so that Level can reach it in Start.
/// </summary>
public class Fade_Screen : MonoBehaviour
{
    public static Fade_Screen Instance;

    [SerializeField] private Animator _animator;

    private void Awake()
    {
        Instance = this;
    }

    public void FadeOut_Fade_Save()
    {
        _animator.SetTrigger("FadeOut");
    }
}
