/*
 * Collects engine log messages into a static list, newest first and capped at fifty, and draws
 * them as a scrolling list colored by severity. AddLog is public and static, so other code can add
 * lines too. The engine callback added in OnAwake and removed in OnDestroy feeds the same list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsoleWatcher : ADebugWatcher {
    private class LogMessage
    {
        public string Text;
        public LogMessageMode Mode;
    }

    public enum LogMessageMode
    {
        None,
        Warning,
        Error
    }

    private const float LineWidth = 244f;
    private const int LogListSize = 50;

    private Vector2 scrollPos = Vector2.zero;
    /// <summary>
    /// Static, so the log outlives any single page and is shared by every ConsoleWatcher instance.
    /// </summary>
    private static List<LogMessage> LogMessages = new List<LogMessage>();

    public ConsoleWatcher()
    {
    }

    public static void AddLog(string message, LogMessageMode mode)
    {
        LogMessage msg = new LogMessage();
        msg.Text = message;
        msg.Mode = mode;
        // New messages go to the front, and the oldest are dropped from the end until at most
        // LogListSize remain.
        LogMessages.Insert(0, msg);
        while (LogMessages.Count > LogListSize)
        {
            LogMessages.RemoveAt(LogMessages.Count - 1);
        }
    }

    public override string Title
    {
        get { return "CONSOLE"; }
    }

    /// <summary>
    /// The engine's log messages are gathered while the debug menu lives.
    /// </summary>
    protected override void OnAwake()
    {
        Application.logMessageReceived += OnLogMessageReceived;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Application.logMessageReceived -= OnLogMessageReceived;
    }

    private static void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // Only the message text is kept. Log maps to None, Warning to Warning, and every other log
        // type, including errors, asserts and exceptions, to Error.
        AddLog(condition, type == LogType.Log ? LogMessageMode.None : type == LogType.Warning ? LogMessageMode.Warning : LogMessageMode.Error);
    }

    protected override void OnDisplayGUI()
    {
        scrollPos = GUILayout.BeginScrollView(scrollPos);

        GUIStyle style = new GUIStyle();
        style.normal.textColor = Color.white;
        style.fixedWidth = LineWidth;
        style.wordWrap = true;
        int counter = 0;
        foreach (LogMessage msg in LogMessages)
        {
            style.normal.textColor = getColorFromMode(msg.Mode);
            // Even rows are scaled to 80 percent, alpha included, to stripe the list; red error
            // text on row 0 becomes (0.8, 0, 0, 0.8).
            style.normal.textColor *= (counter % 2 == 0 ? 0.8f : 1.0f);
            GUILayout.Label(msg.Text, style);
            counter++;
        }

        GUILayout.EndScrollView();
    }

    #region update
    /// <summary>
    /// A single moving finger scrolls the list by adding its vertical movement to scrollPos.
    /// </summary>
    protected override void OnUpdate()
    {
        if (Input.touchCount == 1)
        {
            var touch = Input.touches[0];
            if (touch.phase == TouchPhase.Moved)
            {
                scrollPos.y += touch.deltaPosition.y;
            }
        }
    }
    #endregion

    /// <summary>
    /// None falls through to the default white.
    /// </summary>
    private Color getColorFromMode(LogMessageMode msgMode)
    {
        Color retColor = Color.white;
        switch (msgMode)
        {
            case LogMessageMode.Error:
                retColor = Color.red;
                break;

            case LogMessageMode.Warning:
                retColor = Color.yellow;
                break;
        }

        return retColor;
    }
}
