/*
 * Options for snapping object positions by rounding or flooring, and rotations to right angles.
 */
namespace EvteLio.Tx.View
{
    public enum PositionSnaps
    {
        None,
        Round,
        Floor
    }

    public enum RotationSnaps
    {
        None,
        RightAngles
    }
}
