/// <summary>
/// The drawing tools. The numbers are stored in scenes and cast to and from int: CookieMaker uses 4
/// for the eraser and keeps 2 and 3 for its cutter and item modes, so no drawable brush takes 2.
/// </summary>
public enum BrushType {
    none = 0,
    icing = 1,
    sticker = 3,
    eraser = 4,
    snowSlide = 5
}
