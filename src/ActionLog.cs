/*
 * Keeps a rolling list of the last ten messages sent through a static event, and for four fixed
 * proximity messages stores or clears a keyed object that GetValue reads back. Action raises the
 * event, and SetLog, subscribed in Awake, handles it. The static getters go through Instance, so
 * an ActionLog must have woken in the scene before they are called.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionLog : MonoBehaviour
{
    public List<string> logs = new List<string>();
    public Dictionary<string, object> logValue = new Dictionary<string, object>();

    public delegate void ActionHandler(string message, object _object);
    public static event ActionHandler ALog;
    public static ActionLog Instance { get; private set; }

    private void Awake()
    {
        ALog += SetLog;
        Instance = this;
    }
    private void OnDestroy()
    {
        ALog -= SetLog;
    }

    /// <summary>
    /// With no handler subscribed the event is not raised, so a message sent before any ActionLog
    /// wakes is dropped.
    /// </summary>
    public static void Action(string message, dynamic _object)
    {
        if (ALog != null)
        {
            ALog(message, _object);
        }
    }

    public static List<string> GetLogList()
    {
        return Instance.logs;
    }

    /// <summary>
    /// A key that is not present returns the bool false instead of a stored object.
    /// </summary>
    public static dynamic GetValue(string key)
    {
        if(Instance.logValue.TryGetValue(key, out object value) == false)
        {
            return false;
        }
        return Instance.logValue[key];
    }

    private void SetLog(string message, dynamic _object)
    {
        logs.Add(message);
        // Caps the list at ten entries: the eleventh message pushes out the oldest.
        if (logs.Count > 10)
        {
            logs.RemoveAt(0);
        }

        if (message == "player around car")
        {
            // Update it
            logValue.Remove("around car");
            // The Remove above lets Add overwrite, since Add alone would throw on a key already
            // present.
            logValue.Add("around car", _object);
        }
        else if (message == "player not around car")
        {
            logValue.Remove("around car");
        }
        else if (message == "player around fireplace")
        {
            // Update it
            logValue.Remove("around fireplace");
            logValue.Add("around fireplace", _object);
        }
        else if (message == "player not around fireplace")
        {
            logValue.Remove("around fireplace");
        }
    }

}
