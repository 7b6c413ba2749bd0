/// <summary>
/// Values of ProfileInfo.ProfileState: a new profile starts at PersonalityAnalysisTest, is named
/// (PersonalityProfile) and has finished the intro tour at TourComplete.
/// </summary>
public static class ProfileState {
    public const int PersonalityAnalysisTest = 0;
    public const int PersonalityProfile = 1;
    public const int TourComplete = 2;
}
