/// <summary>
/// The games and galleries of the app. The names go into image file names and analytics events;
/// TownMap reads CarolWriter, OrnamentDesignApp, NewSchoolGame and OrnamentPaintApp as town steps.
/// </summary>
public enum GalleryType {
    None = 0,
    CarolWriter = 1,
    OrnamentDesignApp = 2,
    LetterWriter = 3,
    NewSchoolGame = 4,
    OrnamentPaintApp = 5,
    SnowFlakeMaker = 6,
    SnowManStacker,
    SnowmanStacker2,
    CookieMaker,
    SledRacer,
    SledRacer2,
    TreeFinale,
    GoodKidhandbook,
    FaceMaker
}
