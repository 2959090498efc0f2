/*
 * Declares the kinds of target dummy the game tells apart.
 */
namespace ArrowInTheKnee.GameObjects
{
    public enum TargetDummyType {
        Regular,
        PowerShotOnly,
        KneeOnly
    }
}
