using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    public static Splash Instance;
    public AdsManager adm;

    void Awake()
    {
        Instance = this;
        // Kept across scene loads, so that every scene reaches the same ads manager.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        adm.Init();
        SceneManager.LoadScene("Menu");
    }
}
