/*
 * Defines four phases of the day and a coarser day/night split.
 */
namespace EvteLio.Tx.View
{
    public enum DayCycle
    {
        Day,
        Night,
        Dusk,
        Dawn
    }
    public enum DayTimes
    {
        DayTime,
        NightTime
    }
}
