// The indexes of AdsManager.disabledScenes.
public enum AdsType
{
    banner = 0,
    interstitial = 1
}
