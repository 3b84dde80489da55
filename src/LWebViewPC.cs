/*
 * Declares a UILayer subclass that adds no members of its own.
 */
using UnityEngine;

public class LWebViewPC : UILayer
{
}
