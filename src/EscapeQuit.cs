/*
 * Ends the application through Application.Quit when ExitGame is called.
 */
using UnityEngine;

public static class EscapeQuit
{
    public static void ExitGame()
    {
        Application.Quit();
    }
}
