/*
 * Keeps a game camera rig in step with the editor's Scene view and, while the Game Camera toggle
 * is on, eases the Scene view toward the rig's view. Init takes the first camera named "scenecam",
 * treats its parent as the rig, and closes the window without it or a LevelSetup. UpdateView
 * places and turns the rig from the Scene view, OnInspectorUpdate calls it while the toggle is on,
 * and Update blends the Scene view toward the rig.
 */
namespace EvteLio.Tx.LevelEditor
{
    using UnityEngine;
    using UnityEditor;
    using View;

    public class CameraControlWindow : EditorWindow
    {
        private static Vector2 windowSize = new Vector2(80, 200);

        private static CameraControlWindow window;
        private Transform cameraContainer;
        private Camera camera;
        private Plane ground = new Plane(Vector3.up, Vector3.zero);
        /// <summary>
        /// Distance from rig to camera, measured once in Init and used as the Scene view size so
        /// its framing matches the game camera.
        /// </summary>
        private float camDistance;
        /// <summary>
        /// Below zero means no Update has run yet, so the first Update measures a time step of
        /// zero.
        /// </summary>
        private double lastTime = -1;
        private LevelSetup levelSetup;
        /// <summary>
        /// Static, so the toggle state is shared by every instance and kept when Init reassigns the
        /// window.
        /// </summary>
        private static bool useGameCamera = false;
        private bool initted = false;

        public static void Init()
        {
            window = (CameraControlWindow)EditorWindow.GetWindow(typeof(CameraControlWindow), true, "CameraControl", true);
            if (LevelSetup.instance == null)
            {
                window.initted = false;
                window.Close();
                return;
            }
            window.maxSize = windowSize;
            window.minSize = windowSize;

            foreach (Camera cam in Camera.allCameras)
            {
                if (cam.name == "scenecam")
                {
                    window.camera = cam;
                    cam.tag = "Untagged";
                    break;
                }
            }

            // Without a camera named "scenecam" there is no rig to follow, so the window closes as
            // it does without a LevelSetup.
            if (window.camera == null)
            {
                window.initted = false;
                window.Close();
                return;
            }
            window.cameraContainer = window.camera.transform.parent;
            window.camDistance = Vector3.Distance(window.cameraContainer.position, window.camera.transform.position);
            window.levelSetup = LevelSetup.instance;
            window.initted = true;
        }

        private void UpdateView(bool immediate)
        {
            // Casts from the centre of the Scene view onto the ground plane at height 0; if the
            // ray misses, for example when looking level or upward, the rig stays where it was.
            Ray ray = SceneView.lastActiveSceneView.camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            float enter;
            if (ground.Raycast(ray, out enter))
            {
                Vector3 hitPoint = ray.GetPoint(enter);
                if (hitPoint.x < 0)
                    hitPoint.x = 0;
                if (hitPoint.x > levelSetup.playingAreaSize.x)
                    hitPoint.x = levelSetup.playingAreaSize.x;
                if (hitPoint.z < 0)
                    hitPoint.z = 0;
                if (hitPoint.z > levelSetup.playingAreaSize.z)
                    hitPoint.z = levelSetup.playingAreaSize.z;
                cameraContainer.position = hitPoint;

                float cameraRotation = SceneView.lastActiveSceneView.rotation.eulerAngles.y + TXSetup.cameraRotationOffset;
                // Snaps the yaw to the nearest quarter turn counted from the offset: a yaw of 100
                // with an offset of 45 gives round(145 / 90) = 2, so 180 - 45 = 135.
                cameraRotation = Mathf.Round(cameraRotation / 90) * 90 - TXSetup.cameraRotationOffset;
                cameraContainer.rotation = Quaternion.Euler(0, cameraRotation, 0);
            }
            // With immediate set, the Scene view jumps to the rig instead of easing toward it in
            // Update.
            if (immediate)
            {
                SceneView.lastActiveSceneView.size = camDistance;
                SceneView.lastActiveSceneView.pivot = cameraContainer.position;
                SceneView.lastActiveSceneView.rotation = camera.transform.rotation;
                SceneView.lastActiveSceneView.Repaint();
            }
        }

        void OnGUI()
        {
            if (!initted)
                return;

            bool toggle = GUILayout.Toggle(useGameCamera, "Game\nCamera", "Button", GUILayout.Height(50));
            if (toggle != useGameCamera)
            {
                if (toggle)
                {
                    // Placing the rig before the flag turns on lets the first eased step head for
                    // the current view.
                    UpdateView(false);
                }
                useGameCamera = toggle;
            }

            levelSetup.showGrid = GUILayout.Toggle(levelSetup.showGrid, "Show\nGrid", "Button", GUILayout.Height(50));
        }

        void OnInspectorUpdate()
        {
            if (cameraContainer == null)
            {
                // Reruns Init whenever the rig is gone, such as after the scene changed.
                Init();
            }
            if (useGameCamera)
            {
                UpdateView(false);
            }
        }

        void Update()
        {
            if (Application.isPlaying)
            {
                // don't show a gamecam while in play mode
                useGameCamera = false;
                return;
            }

            if (lastTime < 0)
            {
                lastTime = EditorApplication.timeSinceStartup;
            }
            float deltaTime = (float)(EditorApplication.timeSinceStartup - lastTime);
            lastTime = EditorApplication.timeSinceStartup;
            if (cameraContainer == null)
            {
                Init();
            }
            if (useGameCamera)
            {
                // Sets the easing speed: a 0.02 s step gives t = 0.06, closing 6% of the remaining
                // gap per update, and a step of a third of a second or more snaps, since Lerp
                // clamps t to 1.
                deltaTime *= 3;
                SceneView.lastActiveSceneView.orthographic = false;
                SceneView.lastActiveSceneView.size = Mathf.Lerp(SceneView.lastActiveSceneView.size, camDistance, deltaTime);
                SceneView.lastActiveSceneView.pivot = Vector3.Lerp(SceneView.lastActiveSceneView.pivot, cameraContainer.position, deltaTime);
                SceneView.lastActiveSceneView.rotation = Quaternion.Lerp(SceneView.lastActiveSceneView.rotation, camera.transform.rotation, deltaTime);
                SceneView.lastActiveSceneView.Repaint();
            }
        }
    }
}
