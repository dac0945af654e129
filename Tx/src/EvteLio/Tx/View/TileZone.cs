/*
 * Scene zone whose scale, rounded to whole numbers, gives its width and depth in tiles.
 * TriggerView reads the tiles and stores them itself, so the zone serializes nothing of its own.
 */
using System.Collections.Generic;

using UnityEngine;

using EvteLio.Tx.Helpers;

namespace EvteLio.Tx.View
{
    public class TileZone : AssetView
    {
        [System.Serializable]
        public class TilePosition
        {
            public int x;
            public int z;
            public TilePosition(int x, int z)
            {
                this.x = x;
                this.z = z;
            }
        }


        public override Dictionary<string, object> Serialize()
        {
            //The tilezone doesn't serialize itself anything, it is handled by the TriggerView
            return null;
        }

        public TilePosition[] GetTilePositions()
        {
            int xCount=Mathf.RoundToInt(transform.localScale.x);
            int zCount=Mathf.RoundToInt(transform.localScale.z);

            TilePosition[] positions = new TilePosition[zCount*xCount];

            Vector3 startPosition = TransformHelper.Round(TransformHelper.Divide(transform.position, TXSetup.blockSize));

            for(int z=0;z<zCount;z++)
            {
                for(int x=0;x<xCount;x++)
                {
                    // Row-major order: the start tile is the position divided by the block size
                    // and rounded. With scale (2, 1, 3) and a start tile of (2, 4), six tiles are
                    // made, and (3, 5) lands at index 1 * 2 + 1 = 3.
                    positions[z * xCount +x] = new TilePosition(Mathf.RoundToInt(startPosition.x) + x, Mathf.RoundToInt(startPosition.z) + z);
                }
            }

            return positions;
        }
    }

}
