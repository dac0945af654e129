using UnityEngine;

namespace EvteLio.Tx.View
{
    /// <summary>
    /// The level's settings in the scene: names, playing area, camera directions, ambient light
    /// and terrain.
    /// </summary>
    public class LevelSetup : MonoBehaviour
    {
        private static LevelSetup _instance;

        public static LevelSetup instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<LevelSetup>();
                return _instance;
            }
        }

        public string levelName = "";
        public string modName = "";
        public string campaignName = "";

        /// <summary>
        /// Playing area in blocks.
        /// </summary>
        public int playingAreaWidth = 16;
        public int playingAreaDepth = 16;

        public bool cameraDirectionNE = true;
        public bool cameraDirectionSE = true;
        public bool cameraDirectionSW = true;
        public bool cameraDirectionNW = true;

        /// <summary>
        /// Dawn, day, dusk and night; null or fewer than four uses defaultAmbientLights.
        /// </summary>
        public Color[] ambientLights = null;
        public Color[] defaultAmbientLights = new Color[] {
            new Color(0.6f, 0.5f, 0.45f, 1),
            new Color(0.8f, 0.8f, 0.8f, 1),
            new Color(0.6f, 0.45f, 0.4f, 1),
            new Color(0.2f, 0.25f, 0.4f, 1)
        };

        public Terrain terrain;
        public bool showGrid = false;

        /// <summary>
        /// Playing area in world units.
        /// </summary>
        public Vector3 playingAreaSize
        {
            get { return new Vector3(playingAreaWidth * TXSetup.blockSize.x, 0, playingAreaDepth * TXSetup.blockSize.z); }
        }

        /// <summary>
        /// Shows or hides every toggler in the scene, inactive ones too, and sets the ambient light
        /// of that time of day.
        /// </summary>
        public void SetTimeOfDay(DayCycle timeOfDay, Weather weather)
        {
            foreach (DayCycleWeatherToggler toggler in Resources.FindObjectsOfTypeAll<DayCycleWeatherToggler>())
            {
                toggler.Toggle(timeOfDay, weather);
            }

            Color[] lights = ambientLights != null && ambientLights.Length == 4 ? ambientLights : defaultAmbientLights;
            int index = 1;
            if (timeOfDay == DayCycle.Dawn)
                index = 0;
            else if (timeOfDay == DayCycle.Dusk)
                index = 2;
            else if (timeOfDay == DayCycle.Night)
                index = 3;
            RenderSettings.ambientLight = lights[index];
        }

        void OnDrawGizmos()
        {
            if (!showGrid)
                return;
            Gizmos.color = Color.white;
            Vector3 size = playingAreaSize;
            for (int x = 0; x <= playingAreaWidth; x++)
                Gizmos.DrawLine(new Vector3(x * TXSetup.blockSize.x, 0, 0), new Vector3(x * TXSetup.blockSize.x, 0, size.z));
            for (int z = 0; z <= playingAreaDepth; z++)
                Gizmos.DrawLine(new Vector3(0, 0, z * TXSetup.blockSize.z), new Vector3(size.x, 0, z * TXSetup.blockSize.z));
        }
    }
}
