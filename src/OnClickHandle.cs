using UnityEngine;

/// <summary>
/// Marks a button that takes taps; ButtonAnimator needs it on the button.
/// </summary>
public class OnClickHandle : MonoBehaviour
{
}
