// Stand-in for Initiate, the fade asset, not on NuGet: it loads the scene; the fade is drawing and is not rebuilt.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Initiate
{
    public static void Fade(string scene, Color col, float damp) => SceneManager.LoadScene(scene);
}
