/*
 * Displays a countdown as "mm : ss" plus a hundredths field. The object hides itself in Awake and
 * is shown by SetValue while targetTime is positive. The seconds text is rebuilt only when the
 * whole-second value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerUIController : MonoBehaviour
{
    public Text TimeText;
    public Text MilliTimeText;

    /// <summary>
    /// Starting at -1 means the first SetValue call always writes the text.
    /// </summary>
    int lastReminingSeconds = -1;

	void Awake()
	{
		gameObject.SetActive(false);
	}

    public void SetValue(float currTime, float targetTime)
    {
        // Clamping keeps the remaining time from going negative.
        if (currTime > targetTime)
            currTime = targetTime;

        if (targetTime > 0) {
            if (TimeText != null)
            {
                var remainingTimeF = (targetTime - currTime);
                var remainingTime = Mathf.FloorToInt(remainingTimeF);

                if(lastReminingSeconds != remainingTime)
                {
                    lastReminingSeconds = remainingTime;

                    // With 125.37 seconds remaining, remainingTime is 125, which gives "02 : 05".
                    var minutes = remainingTime / 60;
                    int seconds = remainingTime % 60;
                    TimeText.text = string.Format("{0:00} : {1:00}", minutes, seconds);
                }

                if(MilliTimeText != null)
                {
                    // The fractional part times 100, capped at 99. For example, 0.37 gives " :
                    // 37".
                    MilliTimeText.text = string.Format(" : {0:00}",Mathf.Min(Mathf.FloorToInt((remainingTimeF % 1) * 100),99));
                }
            }

            gameObject.SetActive(true);
        } else {
            // A targetTime of zero or less hides the timer.
            gameObject.SetActive(false);
        }
    }
}
