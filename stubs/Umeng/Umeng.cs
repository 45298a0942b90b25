// Stand-in for the Umeng analytics SDK: an analytics service, so it prints what it is sent.
using System;

namespace Umeng
{
    public static class GA
    {
        public enum BonusSource { Source2 = 2, Source3, Source4, Source5, Source6, Source7, Source8, Source9, Source10 }

        public static void Bonus(double coin, BonusSource source) { Console.WriteLine("[Umeng] bonus " + coin + " from " + source); }

        public static void Use(string item, int amount, double price) { Console.WriteLine("[Umeng] use " + amount + " " + item + " at " + price); }

        public static void StartLevel(string level) { Console.WriteLine("[Umeng] start level " + level); }

        public static void FinishLevel(string level) { Console.WriteLine("[Umeng] finish level " + level); }

        public static void SetUserLevel(int level) { Console.WriteLine("[Umeng] user level " + level); }
    }

    public static class Analytics
    {
        public static void Event(string eventId) { Console.WriteLine("[Umeng] event " + eventId); }
    }
}
