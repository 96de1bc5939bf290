using UnityEngine;
using System;
using System.IO;

public class DebugWriter : MonoBehaviour
{
    private string fileName = "";
    private string fileNameStack = "";

    /// <summary>
    /// Subscribe to the Debug.Log callback.
    /// </summary>
    void OnEnable()
    {
        Application.logMessageReceived += Log;
    }

    /// <summary>
    /// Remember to unsubscribe from the Debug.Log callback.
    /// </summary>
    void OnDisable()
    {
        Application.logMessageReceived -= Log;
    }

    /// <summary>
    /// Output the Unity log callback to a file.
    /// </summary>
    public void Log(string logString, string stackTrace, LogType type)
    {
        if(type == LogType.Log)
        {
            return;
        }

        TextWriter tw = new StreamWriter(fileName, true);
        tw.WriteLine("[ " + System.DateTime.Now.ToString() + " ] " + type.ToString() + ": " + logString);
        tw.Close();

        TextWriter twS = new StreamWriter(fileNameStack, true);
        twS.WriteLine("[ " + System.DateTime.Now.ToString() + " ] " + System.Environment.NewLine + stackTrace);
        twS.Close();
    }

    /// <summary>
    /// Paths are set in Awake, which Unity runs before OnEnable, so they are ready before the first
    /// message arrives.
    /// </summary>
    private void Awake()
    {
        fileName = Application.persistentDataPath + "/LogFile.txt";
        fileNameStack = Application.persistentDataPath + "/LogFileStackTrace.txt";
    }
}
