// Stand-in for the game's AdMob ad service, which can't be had here: it prints what is asked.
// This machine is offline, so InternetConection stays false unless a test sets it.
using System;

public class AdMob
{
    public static AdMob Instance { get; } = new AdMob();
    public bool InternetConection;

    public void RequestBanner() => Console.WriteLine("AdMob: banner requested");
    public void RequestInterstitial() => Console.WriteLine("AdMob: interstitial requested");
    public void ShowInterstitial() => Console.WriteLine("AdMob: interstitial shown");
}
