using UnityEngine;

/**
 * UniWebViewToolbarPosition
 * This is the position enumerate. Used to identify where should the toolbar be placed when dock showing the toolbar.
 */
public enum UniWebViewToolbarPosition
{
    // Toolbar should be placed on top
    Top,
    // Toolbar should be place on bottom
    Bottom
}
