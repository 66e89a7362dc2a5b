/*
 * Forwards logged exceptions and errors to Mail.mail while the component is enabled, and ignores
 * warnings and plain logs.
 */
using UnityEngine;

public class ExceptionHandler : MonoBehaviour
{
    /// <summary>
    /// At most ten reports in total, because the counter is not restored when the component is
    /// enabled again.
    /// </summary>
    private int sendingLimit = 10;

    private void OnEnable()
    {
        Application.logMessageReceived += LogCallback;
    }

    private void LogCallback(string condition, string stackTrace, LogType type)
    {
        if (sendingLimit > 0)
        {
            string msg = "Condition:\n" + condition + "\n\nStackTrace:\n" + stackTrace;
            if (type == LogType.Exception)
            {
                Mail.mail("Exception", msg);
                sendingLimit--;
            }
            else if (type == LogType.Error && msg != string.Empty)
            {
                Mail.mail("Error", msg);
                sendingLimit--;
            }
        }

    }

    private void OnDisable()
    {
        Application.logMessageReceived -= LogCallback;
    }
}
