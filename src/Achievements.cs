/*
 * Collects achievement ids in one static list that all callers share; the list is created on first
 * use and never holds duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievements : MonoBehaviour
{
	public static List<string> pendingAchievements;

	public static void prepareAchievementForUnlock(string achievement)
	{
		if(pendingAchievements == null)
			pendingAchievements = new List<string>();

		if(!pendingAchievements.Contains(achievement))
			pendingAchievements.Add(achievement);
	}

	public static void unlockPendingAchievements()
	{
	}
}
