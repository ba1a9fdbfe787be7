using UnityEngine;

public class SceneScript : MonoBehaviour
{
    public bool sndState = true;

    void Awake()
    {
        // Menu saves the switch as "snd", 1 on and 0 off; sound is on until it is first switched.
        sndState = PlayerPrefs.GetInt("snd", 1) == 1;
    }
}
