/*
 * An empty UILayer subclass that adds no members of its own.
 */
using UnityEngine;

public class LLoginFacebookPC : UILayer{

}
