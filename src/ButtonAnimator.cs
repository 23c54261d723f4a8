/*
 * Plays a press animation on a button. Awake puts a child, instantiated from a Resources prefab,
 * under the OnClickHandle's transform. Each LateUpdate copies that child's animated x and y scale
 * onto the button and keeps the button's own z. OnPress with true restarts the press state from
 * its first frame.
 */
using UnityEngine;

public class ButtonAnimator : MonoBehaviour
{
    private const string ANIMATOR_PATH = "prefab/ui/button_animator";
    private const string BUTTON_ON_STATE_NAME = "button_animation_on";
    private const string BUTTON_IDLE_STATE_NAME = "idle";

    private Animator m_animator;
    private Transform m_button_trans;

    void Awake()
    {
        OnClickHandle on_click = GetComponent<OnClickHandle>();
        // Without an OnClickHandle, or if the prefab fails to load, the component logs an error
        // and destroys itself.
        if (null == on_click)
        {
            Debug.LogError("ButtonAnimator awake can't find OnClickHandle");
            Destroy(this);
            return;
        }

        m_button_trans = on_click.transform;

        GameObject animator_prefab = Resources.Load<GameObject>(ANIMATOR_PATH);
        if (null == animator_prefab)
        {
            Debug.LogError("ButtonAnimator awake can't find animator prefab");
            Destroy(this);
            return;
        }

        GameObject animator_obj = Instantiate(animator_prefab);
        animator_obj.name = "button_animator";
        animator_obj.transform.parent = m_button_trans;
        animator_obj.transform.localScale = Vector3.one;
        animator_obj.transform.localRotation = Quaternion.identity;
        animator_obj.transform.localPosition = Vector3.zero;
        LYUI.SetLayer(m_button_trans.gameObject.layer, animator_obj.transform);


        // LateUpdate and OnPress read this animator, so they rely on Awake having reached this
        // line.
        m_animator = animator_obj.GetComponent<Animator>();
    }

    void OnDisable()
    {

    }

    void LateUpdate()
    {
        // LateUpdate runs after the animators have been evaluated, so the button takes the scale
        // the animator wrote this frame.
        Vector3 scale = m_animator.transform.localScale;
        m_button_trans.localScale = new Vector3(scale.x, scale.y, m_button_trans.localScale.z);
    }

    void OnPress(bool is_pressed)
    {
        ///--进入
        if (is_pressed)
        {
            // Layer 0 at normalized time 0 restarts the state even while it is playing. A release
            // (false) does nothing.
            m_animator.Play(BUTTON_ON_STATE_NAME, 0, 0);
        }
    }
}
