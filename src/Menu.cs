/*
 * Main-menu script. On start it resets the stored mode, applies the saved sound setting and asks
 * the shared ad manager for this scene's banner and interstitial. The mode buttons store 1, 2 or 3
 * under "mode" and fade to the Basketball scene. The sound switch flips and saves sndState.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : SceneScript
{
    public GameObject snd0 = null;
    public GameObject snd1 = null;
    public AudioSource asrc;

    private string gameScene = "Basketball";

    void Start()
    {
        PlayerPrefs.SetInt("mode", 0);
        // Must be assigned before showSoundState, which plays or stops it.
        asrc = GetComponent<AudioSource>();
        showSoundState();

        // Any exception from the ad calls is caught and logged rather than propagated out of
        // Start.
        try
        {
            string sceneName = SceneManager.GetActiveScene().name;
            Splash.Instance.adm.showBannerForScene(sceneName);
            Splash.Instance.adm.showInterstitialForScene(sceneName);
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception: " + e.Message);
        }
    }

    public void onEndlessBtnClick()
    {
        Debug.Log("onEndlessBtnClick");
        openGameScene(1);
    }

    public void onTimeBtnClick()
    {
        Debug.Log("onTimeBtnClick");
        openGameScene(2);
    }

    public void onHardBtnClick()
    {
        Debug.Log("onHardBtnClick");
        openGameScene(3);
    }

    void openGameScene(int mode)
    {
        Debug.Log("openGameScene mode: " + mode);
        PlayerPrefs.SetInt("mode", mode);
        Initiate.Fade(gameScene, Color.black, 10);
    }
    

    public void onSoundSwitchClick()
    {
        Debug.Log("onSoundSwitchClick");
        sndState = !sndState;
        // Saved as 1 or 0 under "snd".
        PlayerPrefs.SetInt("snd", sndState == true ? 1 : 0);
        showSoundState();
    }

    public void showSoundState()
    {
        Debug.Log("showSoundState");
        if (sndState == true)
        {
            snd0.SetActive(false);
            snd1.SetActive(true);
            asrc.Play();
        }
        else
        {
            snd0.SetActive(true);
            snd1.SetActive(false);
            asrc.Stop();
        }
    }
}
