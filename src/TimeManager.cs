/*
 * Reports the whole days since the stored LastQuitTime ticks, or 0 when no quit time is stored or
 * it is not in the past.
 */
using ElbeLor.Pelnoro.Core;
using UnityEngine;



public static class TimeManager
{
    public static int GetLeaveDay()
    {
        if(UserData.Instance.GetService().LastQuitTime > 0)
        {
            if (UserData.Instance.GetService().LastQuitTime < System.DateTime.Now.Ticks)
            {
                System.TimeSpan quitSpan = new System.TimeSpan(UserData.Instance.GetService().LastQuitTime);
                System.TimeSpan nowSpan = new System.TimeSpan(System.DateTime.Now.Ticks);
                System.TimeSpan difference = nowSpan.Subtract(quitSpan).Duration();
                // Days truncates the span, so 2 days and 20 hours returns 2.
                return difference.Days;
            }
        }

        return 0;
    }
}
