/*
 * Static extension helpers: the next date falling on a given weekday, a depth-first name search
 * over a Unity transform hierarchy, and an in-place list shuffle.
 */
using UnityEngine;

public static class Extensions
{
    public static System.DateTime Next(this System.DateTime from, System.DayOfWeek dayOfWeek)
    {
        int start = (int)from.DayOfWeek;
        int target = (int)dayOfWeek;
        // Always strictly after: from Wednesday (3) asking for Monday (1) gives 1 + 7 − 3 = 5
        // days, and asking for Wednesday gives 7, never 0.
        if (target <= start)
            target += 7;
        return from.AddDays(target - start);
    }
    
    public static Transform Search(this Transform target, string name)
     {
         // Case-insensitive substring match that checks the node before its children and returns
         // the first depth-first hit, or null.
         if(target.name.IndexOf(name, System.StringComparison.CurrentCultureIgnoreCase) != -1) return target;
         for(int i = 0; i < target.childCount; ++i)
         {
             var result = Search(target.GetChild(i), name);
             if (result != null) return result;
         }
         return null;
     }
    
    public static void Shuffle<T>(this System.Collections.Generic.IList<T> list)  
    {  
        System.Random rng = new System.Random();  
        int n = list.Count;  
        // Fisher–Yates shuffle: each pass swaps slot n with a random index from 0 to n inclusive.
        while (n > 1) {  
            n--;  
            int k = rng.Next(n + 1);  
            T value = list[k];  
            list[k] = list[n];  
            list[n] = value;
        }  
    }
}
