using UnityEngine;
using EvteLio.Tx.View;
using UnityEditor;

namespace EvteLio.Tx.LevelEditor
{
	/// <summary>
	/// Maintains input of level editor in the scene view
	/// </summary>
	public class InputController : MonoBehaviour
	{

		/// <summary>
		/// The camera controller so input controll can communicate with it
		/// </summary>
		[SerializeField] private CameraController cameraController;
		/// <summary>
		/// The grid
		/// </summary>
		[SerializeField] private GameObject grid;
		/// <summary>
		/// The scene camera showing the level
		/// </summary>
		[SerializeField] private GameObject sceneCamera;

		/// <summary>
		/// Pan speed when keyboard buttons are used
		/// </summary>
		public float keyPanSpeed = 4.0f;
		/// <summary>
		/// Scroll speed when mouse cursor is hitting the edges
		/// </summary>
		public float edgePanSpeed = 4.0f;
		
		/// <summary>
		/// Is user dragging with mouse right button?
		/// </summary>
		private bool isDragging = false;

		/// <summary>
		/// The drag plane
		/// </summary>
		private Plane dragPlane;
		/// <summary>
		/// The world position where drag started
		/// </summary>
		private Vector3 dragWorldPosition;
		/// <summary>
		/// Last drag delta amount
		/// </summary>
		private Vector3 lastDragDelta = Vector3.zero;
		
		/// <summary>
		/// The ray camera. This overrides the raycast-camera, which
		/// THIS controller is attached to
		/// </summary>
		[SerializeField] private Camera rayCamera;

		void Awake() {
			//Turn off display of level grid as soon as we are able
			grid.SetActive(false);
			sceneCamera.SetActive(false);
		}

		/// <summary>
		/// Maintains movement control of the camera in the Editor
		/// </summary>
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Q))
			{
				cameraController.Rotate(1);
			}
			else if (Input.GetKeyDown(KeyCode.E))
			{
				cameraController.Rotate(-1);
			}

			// movement
			Vector3 movementVector = new Vector3(Input.GetAxisRaw ("Horizontal"), 0, Input.GetAxisRaw ("Vertical"));

			#region Drag movement

			if (Input.GetMouseButtonDown(1))
			{
				Ray clickRay = rayCamera.ScreenPointToRay (Input.mousePosition);
				RaycastHit rayHit;
				// A right-click drag starts only if the ray hits a collider within 100 units. It
				// drags on a horizontal plane through the hit point.
				if (Physics.Raycast (clickRay, out rayHit, 100)) {
					//Set the first hit as drag position
					dragPlane.SetNormalAndPosition(Vector3.up, rayHit.point);
					this.dragWorldPosition = rayHit.point;
					this.isDragging = true;
				}
			}
			else if (Input.GetMouseButtonUp(1) && isDragging)
			{
				// On release, the last drag step is applied again four times over, which carries
				// the camera on a little after the drag ends.
				cameraController.PanBy(lastDragDelta * 4f);
				this.isDragging = false;
			}

			#endregion

			#region Mouse movement

            Vector3 mouseMovement = Vector3.zero;
			if (Screen.fullScreen) {
				if (Input.mousePosition.x < 1) {
					mouseMovement.x = -edgePanSpeed;
				} else if (Input.mousePosition.x > Screen.width - 1) {
					mouseMovement.x = edgePanSpeed;
				}
	
				if (Input.mousePosition.y < 1) {
					mouseMovement.z = -edgePanSpeed;
				} else if (Input.mousePosition.y > Screen.height - 2) {
					mouseMovement.z = edgePanSpeed;
				}
			}

			#endregion

			#region Actual pan
			//Are we panning with right click controll?
			if (isDragging)
			{
				var dragRay = rayCamera.ScreenPointToRay(Input.mousePosition);

				float enter;

				if (dragPlane.Raycast(dragRay, out enter))
				{
					//Get distance
					Vector3 hitPoint = dragRay.GetPoint(enter);
					// The delta is measured from the start point to where the cursor now meets the
					// drag plane, so the grabbed point stays under the cursor.
					lastDragDelta = dragWorldPosition - hitPoint;

					//Move the actual drag
					cameraController.PanBy(lastDragDelta, true);
				}
			}
			else if (movementVector != Vector3.zero)
			{
				cameraController.PanByCameraSpace(movementVector*keyPanSpeed);
			}
			else if (Screen.fullScreen && mouseMovement != Vector3.zero)
			{
				//Use edge panning if in fill screen, since keys will pass through, and arrows will move forward
				cameraController.PanByCameraSpace(mouseMovement);
			}
			#endregion
		}
	}
}
