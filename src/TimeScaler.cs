/*
 * Button handlers that set Time.timeScale to a fixed rate, from a quarter to eight times normal.
 * Each one posts a notice through DebugMess with no sender, so the notice appears at DebugMess's
 * default position.
 */
using UnityEngine;

public class TimeScaler : MonoBehaviour
{
    public void TimeScale_X025()
    {
        Time.timeScale = .25f;
        DebugMess.Mess("Замедленно в 4р", null);
    }

    public void TimeScale_X05()
    {
        Time.timeScale = .5f;
        DebugMess.Mess("Замедленно в 2р", null);
    }

    public void TimeScale_X1()
    {
        Time.timeScale = 1f;
        DebugMess.Mess("Стандартное время 1x", null);
    }

    public void TimeScale_X2()
    {
        Time.timeScale = 2f;
        DebugMess.Mess("Ускоренно в 2р", null);
    }

    public void TimeScale_X4()
    {
        Time.timeScale = 4f;
        DebugMess.Mess("Ускоренно в 4р", null);
    }

    public void TimeScale_X8()
    {
        Time.timeScale = 8f;
        DebugMess.Mess("Ускоренно в 8р", null);
    }
}
