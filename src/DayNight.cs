/*
 * Advances a static game calendar once per real second and drives the directional light from the
 * time of day. GameTime holds the date and time and a day fraction (daycircle), and calls the tick
 * delegate after each step. DayNight seeds the start time in Awake, then each tick passes the four
 * timescale components as the seconds, minutes, hours and days added on each carry.
 */
using System.Collections;
using UnityEngine;
using Vector4 = UnityEngine.Vector4;

public class DayNight : MonoBehaviour
{
    [SerializeField] private Vector4 timescale = new Vector4(1, 1, 1, 1);
    [SerializeField] private float daycircle;
    [SerializeField] private string date;
    [SerializeField] private Light dir_light;
    /// <summary>
    /// Sampled with daycircle, which runs from 0 to 1 across a day.
    /// </summary>
    [SerializeField, NaughtyAttributes.CurveRange(1, 1, 1, 1)] private AnimationCurve intensityCurve;

    private void Awake()
    {
        GameTime.SetGameTime(2005, 10, 26, 9, 20, 0);
        GameTime.TickTack((int)timescale.x, (int)timescale.y, (int)timescale.z, (int)timescale.w);
        date = GameTime.StringDate();
        daycircle = GameTime.daycircle;
        dir_light.intensity = intensityCurve.Evaluate(daycircle);
        StartCoroutine(Tick());
    }

    IEnumerator Tick()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            GameTime.TickTack((int)timescale.x, (int)timescale.y, (int)timescale.z, (int)timescale.w);
            date = GameTime.StringDate();
            daycircle = GameTime.daycircle;
            dir_light.intensity = intensityCurve.Evaluate(daycircle);
        }
    }
}


public static class GameTime
{
    public delegate void Tick();
    /// <summary>
    /// Invoked after every TickTack. When nothing is subscribed, the call throws and the empty
    /// catch below absorbs it.
    /// </summary>
    public static Tick tick;

    /// <summary>
    /// February is fixed at 29 days, and the array needs month to stay within 1 to 12.
    /// </summary>
    static int[] monthday = new int[12] { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    public static int year { get; private set; }
    public static int month { get; private set; }
    public static int day { get; private set; }
    public static int hour { get; private set; }
    public static int minute { get; private set; }
    public static int second { get; private set; }
    public static float daycircle { get; private set; }

    public static void SetGameTime(int _year, int _month, int _day, int _hour, int _minute, int _second)
    {
        year = _year;
        month = _month;
        day = _day;
        hour = _hour;
        minute = _minute;
        second = _second;
    }

    public static void TickTack(int timescale_sec, int timescale_min, int timescale_hour, int timescale_day)
    {

        //цикл суток
        daycircle = 1440 * 1 - (hour * 60 + minute != 0 ? hour * 60 + minute : 1);
        daycircle = daycircle * 1 / 1440;
        daycircle = 1 - daycircle;

        //Перевод времени
        second += timescale_sec;
        // On overflow each unit resets to 0 rather than keeping the remainder, so 58 + 5 seconds
        // gives 0. A carry passes up at most one unit per call.
        if (second >= 60)
        {
            second = 0;
            minute += timescale_min;
        }

        if (minute >= 60)
        {
            minute = 0;
            hour += timescale_hour;
        }

        if (hour >= 24)
        {
            hour = 0;
            day += timescale_day;
        }

        if (day > monthday[month - 1])
        {
            day = 1;
            month += 1;
        }

        if (month > 12)
        {
            month = 1;
            year += 1;
        }

        try
        {
            // The empty catch also hides any exception thrown by a subscriber.
            tick();
        }
        catch
        {

        }
    }

    public static string StringDate()
    {
        string day_s = day.ToString();
        string month_s = month.ToString();
        if (day < 10) day_s = "0" + day.ToString();
        if (month < 10) month_s = "0" + month.ToString();
        // Zero-padded as dd.mm.yyyy, for example 26.10.2005.
        return string.Format("{0}.{1}.{2}", day_s, month_s, year);
    }

    public static string StringTime()
    {
        string minute_s = minute.ToString();
        string hour_s = hour.ToString();
        if (minute < 10) minute_s = "0" + minute.ToString();
        if (hour < 10) hour_s = "0" + hour.ToString();
        return hour_s + ":" + minute_s;
    }
}
