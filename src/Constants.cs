/*
 * Holds global game settings as static fields: flags for debug, pause, setup and an active special
 * power, z depths for characters, cars and bullets, action timings, bullet counts and the special
 * power duration.
 */
using UnityEngine;

public class Constants : MonoBehaviour {
    /// <summary>
    /// Statics keep their values across scene loads, so InitMenu resets pause itself on start.
    /// </summary>
    public static bool debug = false;
    public static bool pause = false;
    public static bool initialized = false;
    public static bool specialPower = false;

    //Z DEPTH
    public static float z_char_shadow = 4.2f;
    public static float z_char_blood = 4.4f;
    public static float z_char_body = 14.0f;
    public static float z_char_skidmark = 4.8f;
    public static float z_fingerStamp = -0.1594696f;

    public static float z_car_body = 6.0f;
    public static float z_car_shadow = 4.9f;

    public static float z_bullets = 8.0f;


    public static float t_feetHoldAndPlaceAction = 0.08f;
    public static float t_feetSwipeActionGate= 0.4f;
    public static float t_feetSwipeBlurVisDuration = 0.3f;

    // BLOCKLISTENER
    public static float z_blockDistanceTarget = 300f;

    //BULLETS
    public static int num_bulletsCop = 17;
    public static int num_bulletsSoldier = 56;

    //SPECIALS
    public static float specialPowerDuration = 15.3f;
    

    public static void initScene() {
    }
    
}
