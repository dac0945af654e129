/*
 * Converts between BlockData and the five PropertyView children of a block, one for each side and
 * one for the block itself. FromData hands each part to its view, and AsData builds a new
 * BlockData from the new PropertyData each view creates.
 */
using UnityEngine;

namespace EvteLio.Tx.View 
{
    public class BlockView : MonoBehaviour
    {

        public PropertyView sideNorth;
        public PropertyView sideEast;
        public PropertyView sideSouth;
        public PropertyView sideWest;
        public PropertyView property;

        public void FromData(BlockData blockData)
        {
            sideNorth.FromData(blockData.sideNorth);
            sideEast.FromData(blockData.sideEast);
            sideSouth.FromData(blockData.sideSouth);
            sideWest.FromData(blockData.sideWest);
            property.FromData(blockData.property);
        }

        public BlockData AsData()
        {
            BlockData data = new BlockData();
            data.sideNorth = sideNorth.AsData();
            data.sideEast = sideEast.AsData();
            data.sideSouth = sideSouth.AsData();
            data.sideWest = sideWest.AsData();
            data.property = property.AsData();
            return data;
        }

    }
}
