/*
 * Names the faction a unit belongs to: one of two, or None.
 */
namespace EvteLio.Tx.Entities.Units
{
    public enum UnitFaction
    {
        None,
        Faction1,
        Faction2
    }
}
