using UnityEngine;

/**
 * UniWebViewTransitionEdge enum. 
 * Pass to UniWebView when specify how it should animate from/to the screen.
 * For most iPhone users, `Top` is more comfortable.
 */
public enum UniWebViewTransitionEdge
{
    /**
     * No animation. The WebView will appear and vanish immediately.
     */
    None,
    /**
     * The WebView will appear or vanish on the top edge of the screen.
     */
    Top,
    /**
     * The WebView will appear or vanish on the left edge of the screen.
     */
    Left,
    /**
     * The WebView will appear or vanish on the bottom edge of the screen.
     */
    Bottom,
    /**
     * The WebView will appear or vanish on the right edge of the screen.
     */
    Right
}
