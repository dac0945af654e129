using System.Collections.Generic;
using UnityEngine;
using EvteLio.Tx.Helpers;
using EvteLio.Tx.JObjectSerialization;

namespace EvteLio.Tx.View
{
    /// <summary>
    /// Base of every level asset: its id, grid snapping, setup state and block data, and the
    /// record it writes into the level JSON.
    /// </summary>
    public class AssetView : MonoBehaviour
    {
        public string prefabID = "";
        [SerializeField] public string entityID = "";
        public PositionSnaps positionSnapping = PositionSnaps.None;
        public RotationSnaps rotationSnapping = RotationSnaps.None;
        [SerializeField] private bool _assetInitialized = false;
        public bool geometryLocked = false;
        public GameObject geometry;

        /// <summary>
        /// Size of the block grid in blocks; tileData holds width * height * depth entries.
        /// </summary>
        public int width;
        public int height;
        public int depth;
        public List<BlockData> tileData = new List<BlockData>();

        public bool assetInitialized
        {
            get { return _assetInitialized; }
            set { _assetInitialized = value; }
        }

        /// <summary>
        /// Layers first, then rows, then columns: index = y * width * depth + z * width + x.
        /// </summary>
        public int GetBlockIndexFromPosition(int x, int z, int y)
        {
            return y * width * depth + z * width + x;
        }

        /// <summary>
        /// Null when the position falls outside the grid or the stored tile data.
        /// </summary>
        public BlockData GetBlockAtLocalTileUnitPosition(int x, int z, int y)
        {
            if (x < 0 || z < 0 || y < 0 || x >= width || z >= depth || y >= height)
                return null;
            int index = GetBlockIndexFromPosition(x, z, y);
            if (index >= tileData.Count)
                return null;
            return tileData[index];
        }

        public virtual Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("prefabID", prefabID);
            data.Add("entityID", entityID);
            data.Add("position", SerializationHelper.Vector3ToArray(transform.position));
            data.Add("rotation", SerializationHelper.Vector3ToArray(transform.eulerAngles));
            return data;
        }

        public virtual void Deserialize(JObject data)
        {
            prefabID = data.ReadValue<string>("prefabID", prefabID);
            entityID = data.ReadValue<string>("entityID", entityID);
            transform.position = data.GetArray("position").AsVector3();
            transform.rotation = data.GetArray("rotation").AsQuaternion();
        }
    }
}
