using UnityEngine;

public class Logo_Swap_Color : MonoBehaviour
{
    Animator _animator;

    // Start is called before the first frame update.
    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    private float _time = 0f;

    int _animator_Trigger = 1;

    // Update is called once per frame.
    void Update()
    {
        _time += Time.deltaTime;
        if (_time >= 5f) {
            // The trigger name is the number as text, so the Animator needs a trigger named "1".
            _animator.SetTrigger(_animator_Trigger.ToString());
            _time = 0f;
        }
    }

    void Add_Trigger_Count(int count) {
        _animator_Trigger = count;
    }
}
