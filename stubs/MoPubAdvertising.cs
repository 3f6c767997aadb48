// Stand-in for the ad network: prints what it would load or show.
using System;
using UnityEngine;

public class MoPubAdvertising : MonoBehaviour
{
    public void CreateBanner()
    {
        Console.WriteLine("[ads] banner shown");
    }

    public void CreateInterstitials()
    {
        Console.WriteLine("[ads] interstitial loaded");
    }

    public void CreateRewardedVideos()
    {
        Console.WriteLine("[ads] rewarded video loaded");
    }

    public void ShowInterstitials()
    {
        Console.WriteLine("[ads] interstitial shown");
    }

    public void ContinueShowRewardedVideo()
    {
        Console.WriteLine("[ads] rewarded video shown");
    }
}
