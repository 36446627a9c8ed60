// Same values as Unit.MarineClass (SaveManager uses this top-level name).
public enum MarineClass
{
    Leader,
    Scout,
    Grenadier,
    Support,
    Engineer
}
