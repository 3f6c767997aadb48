// Stand-in for the sign-in and leaderboard service: keeps and prints the scores reported.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayLogin : MonoBehaviour
{
    private static GooglePlayLogin instance;
    public List<int> reported = new List<int>();

    public static GooglePlayLogin GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<GooglePlayLogin>();
        }
        return instance;
    }

    public void ReportScore(int score)
    {
        reported.Add(score);
        Console.WriteLine("[leaderboard] score " + score + " reported");
    }

    public void ShowLeaderboardUI()
    {
        Console.WriteLine("[leaderboard] scores: " + string.Join(", ", reported));
    }
}
