/*
 * Declares a distinct screen type whose behaviour all comes from UIScreen.
 */
using UnityEngine;

public class FadeScreen : UIScreen {}
