using UnityEngine;

/// <summary>
/// Empty component; adding it to a scene does nothing until members are written.
/// </summary>
public class XOButtonKeyboardManager : MonoBehaviour
{
}
