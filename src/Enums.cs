/*
 * Enumerations shared across the game: item kinds, screen transition states and times of day.
 */
namespace ArrowInTheKnee
{
    public enum ItemType {
        None,
        IceArrow,
        TarArrow,
        PowerPotion,
        PatellaSmasher
    };

    public enum ScreenState {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    };

    public enum TimeOfDay
    {
        Day,
        Evening,
        Dusk,
        Night
    };
}
