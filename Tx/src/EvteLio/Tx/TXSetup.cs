using UnityEngine;

namespace EvteLio.Tx
{
    /// <summary>
    /// Grid and camera constants shared by the game and the level editor.
    /// </summary>
    public static class TXSetup
    {
        /// <summary>
        /// World size of one block, e.g. block (3, 0, 2) starts at (6, 0, 4).
        /// </summary>
        public static Vector3 blockSize = new Vector3(2, 2, 2);
        public static Vector3 blockSizeHalf = blockSize / 2;

        /// <summary>
        /// Width in blocks of the border around the playing area on each side.
        /// </summary>
        public static int nonAccessibleAreaSize = 2;

        /// <summary>
        /// Camera yaw of quarter 0; quarter n looks along 90 * n + 45 degrees.
        /// </summary>
        public static float cameraRotationOffset = 45;

        public static bool isPublicEditor = false;
    }
}
