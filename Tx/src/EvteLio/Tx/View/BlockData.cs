using System;

namespace EvteLio.Tx.View
{
    /// <summary>
    /// Stored flags of one block: its own property and one per side.
    /// </summary>
    [Serializable]
    public class BlockData
    {
        public PropertyData sideNorth = new PropertyData();
        public PropertyData sideEast = new PropertyData();
        public PropertyData sideSouth = new PropertyData();
        public PropertyData sideWest = new PropertyData();
        public PropertyData property = new PropertyData();
    }
}
