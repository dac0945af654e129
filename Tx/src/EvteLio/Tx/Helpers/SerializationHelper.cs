using UnityEngine;

namespace EvteLio.Tx.Helpers
{
    /// <summary>
    /// Turns Unity values into plain arrays for the level JSON, and terrain data into textures.
    /// </summary>
    public static class SerializationHelper
    {
        public static float[] Vector3ToArray(Vector3 value)
        {
            return new float[] { value.x, value.y, value.z };
        }

        public static float[] Vector2ToArray(Vector2 value)
        {
            return new float[] { value.x, value.y };
        }

        public static float[] ColorToArray(Color value)
        {
            return new float[] { value.r, value.g, value.b, value.a };
        }

        /// <summary>
        /// One RGBA texture per four alphamap layers: layer 4 * i + c is channel c of texture i.
        /// </summary>
        public static Texture2D[] TerrainSplatmapsToTextures(TerrainData terrainData)
        {
            int width = terrainData.alphamapWidth;
            int height = terrainData.alphamapHeight;
            int layers = terrainData.alphamapLayers;
            float[,,] maps = terrainData.GetAlphamaps(0, 0, width, height);

            Texture2D[] textures = new Texture2D[(layers + 3) / 4];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        float[] channels = new float[4];
                        for (int c = 0; c < 4 && i * 4 + c < layers; c++)
                            channels[c] = maps[y, x, i * 4 + c];
                        texture.SetPixel(x, y, new Color(channels[0], channels[1], channels[2], channels[3]));
                    }
                }
                texture.Apply();
                textures[i] = texture;
            }
            return textures;
        }

        /// <summary>
        /// One grey texture of the heightmap, 0 black and 1 white.
        /// </summary>
        public static Texture2D TerrainHeightmapToTexture(TerrainData terrainData)
        {
            int resolution = terrainData.heightmapResolution;
            float[,] heights = terrainData.GetHeights(0, 0, resolution, resolution);
            Texture2D texture = new Texture2D(resolution, resolution, TextureFormat.ARGB32, false);
            for (int y = 0; y < resolution; y++)
            {
                for (int x = 0; x < resolution; x++)
                {
                    float h = heights[y, x];
                    texture.SetPixel(x, y, new Color(h, h, h, 1));
                }
            }
            texture.Apply();
            return texture;
        }
    }
}
