/*
 * Keeps the last started instance in a static field. GameOverInstance forwards to it and fails if
 * called before Start has run.
 */
using UnityEngine;

public class GameOver : MonoBehaviour
{
    public static GameOver instance;

    void Start()
    {
        instance = this;
    }

    public static void GameOverInstance()
    {
        instance._GameOverInstance();
    }

    void _GameOverInstance()
    {
        Debug.Log("GameOVer");
    }
}
