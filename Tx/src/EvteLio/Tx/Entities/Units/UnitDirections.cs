/*
 * Lists eight compass directions counterclockwise from East, followed by None for no direction.
 */
using System;

namespace EvteLio.Tx.Entities.Units
{
    [Serializable]
    public enum UnitDirections
    {
        East,
        NE,
        North,
        NW,
        West,
        SW,
        South,
        SE,
        None
    }
}
