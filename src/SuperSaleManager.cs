/*
 * Runs the super sale as a cycle kept in UserData. A non-zero SaleStartTimeStamp means a sale is
 * live, and a non-zero SaleCDStartTimeStamp means a cooldown is running. UpdateSuperSale moves the
 * cycle from sale to cooldown to a new sale, and IsShowSuperSale reads it, so callers run
 * UpdateSuperSale first.
 */
using ElbeLor.Pelnoro.Core;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SuperSaleManager
{
    public SuperSaleManager()
    {
    }

    /// <summary>
    /// Returns 0 until the freshman sale is bought. After that it returns 1 or 2, because integer
    /// Random.Range excludes 3.
    /// </summary>
    public static int GetSaleType()
    {
        if (!UserData.Instance.GetService().FreshManSalePurchased)
        {
            return 0;
        }
        else
        {
            return UnityEngine.Random.Range(1, 3);
        }
    }

    public static bool IsShowSuperSale()
    {
        long ssTimeStamp = UserData.Instance.GetService().SaleStartTimeStamp;
        // With the test flag set, every call restarts a sale at the current time and clears any
        // cooldown.
        if (TestConfig.Instance.TestSuperSale)
        {
            UserData.Instance.GetService().SaleStartTimeStamp = DateTime.Now.Ticks;
            UserData.Instance.GetService().SuperSaleType = GetSaleType();
            UserData.Instance.GetService().SaleCDStartTimeStamp = 0;
            return true;
        }
        else
        {
            return ssTimeStamp > 0 ? true : false;
        }
    }

    public static void UpdateSuperSale()
    {
        // With no cooldown running, a zero start stamp means no sale yet, so one starts now with a
        // fresh type.
        if (UserData.Instance.GetService().SaleCDStartTimeStamp == 0)
        {
            if (UserData.Instance.GetService().SaleStartTimeStamp == 0)
            {
                UserData.Instance.GetService().SaleStartTimeStamp = DateTime.Now.Ticks;
                UserData.Instance.GetService().SuperSaleType = GetSaleType();
                Debug.Log("start super sale, type" + UserData.Instance.GetService().SuperSaleType);
            }
            else
            {
                // .NET ticks are 10,000,000 per second, so a sale started two hours ago counts
                // 7200 seconds.
                int countSec = (int)((DateTime.Now.Ticks - UserData.Instance.GetService().SaleStartTimeStamp) / 10000000);
                if (countSec >= SuperSaleConfig.SuperSaleTime)
                {
                    Debug.Log("super sale finished");
                    UserData.Instance.GetService().SaleStartTimeStamp = 0;
                    // Ending the sale and starting the cooldown in one step keeps only one of the
                    // two stamps non-zero.
                    UserData.Instance.GetService().SaleCDStartTimeStamp = DateTime.Now.Ticks;
                    Debug.Log("set sale cd start time " + UserData.Instance.GetService().SaleCDStartTimeStamp);
                }
            }
        }
        else
        {
            int countSec = (int)((DateTime.Now.Ticks - UserData.Instance.GetService().SaleCDStartTimeStamp) / 10000000);
            if (countSec < SuperSaleConfig.SuperSaleCDTime)
            {
                Debug.Log("cd time not passed " + countSec);
            }
            else
            {
                Debug.Log("cd time passed");
                // When the cooldown ends, the next sale starts immediately with a new type.
                UserData.Instance.GetService().SaleStartTimeStamp = DateTime.Now.Ticks;
                UserData.Instance.GetService().SuperSaleType = GetSaleType();
                UserData.Instance.GetService().SaleCDStartTimeStamp = 0;
                Debug.Log("start super sale, type" + UserData.Instance.GetService().SuperSaleType);
            }
        }
    }
}
