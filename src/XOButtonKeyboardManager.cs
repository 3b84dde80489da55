using UnityEngine;

/// <summary>
/// Empty component; adding it to a scene does nothing.
/// </summary>
public class XOButtonKeyboardManager : MonoBehaviour
{
}
