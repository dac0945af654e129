/*
 * Eases a camera rig toward a target position and toward a yaw snapped to quarter turns, keeping
 * the target inside the level's playing area. rayCastContainer follows the eased position
 * directly. cameraContainer, which the primary camera looks at, takes the same rotation, but any
 * overshoot past the area edge is reshaped by a curve. Update needs LevelSetup.instance. Start
 * copies the primary camera's local offset to the raycast camera before Update lerps it by
 * Distance.
 */
using UnityEngine;
using System;

namespace EvteLio.Tx.View{
	public class CameraController : MonoBehaviour 
	{
		public float rotationSpeed = 1;
		public float panSpeed = 1;
		public float easePositionSpeed = 1;
		[SerializeField]
		private AnimationCurve outOfBoundsDamp;

		[SerializeField]
		private Transform cameraContainer;
		[SerializeField]
		private Transform rayCastContainer;
		[SerializeField]
		private Camera primaryCamera;
		[SerializeField]
		private Camera raycastCamera;
		[SerializeField]
		private Vector3 primaryCameraOutOfBoundsPosition = new Vector3(0, 30, -5);

		public event Action<int> OnCameraRotate = delegate { };
		public Action OnUpdated;


		private Quaternion targetRotation;
		private Vector3 cameraTargetPosition;
		private Vector3 cameraPosition;
		private float distance = 0;
		private Vector3 originalLocalCameraPos;

		/// <summary>
		/// OnAwake runs first. The raycast container and both position fields are then synced to
		/// cameraContainer, so the first frames do not ease in from zero.
		/// </summary>
		protected void Awake(){
			OnAwake();
			targetRotation = rayCastContainer.rotation = cameraContainer.rotation;
			cameraPosition = cameraTargetPosition = rayCastContainer.position = cameraContainer.position;
		}
		protected virtual void OnAwake(){

		}
		void Start ()
		{
			originalLocalCameraPos = raycastCamera.transform.localPosition = primaryCamera.transform.localPosition;
		}

		public Vector3 currentPosition{
			get{
				return cameraContainer.position;
			}
		}
		/// <summary>
		/// Clamped to 0..1. Update uses it to blend the primary camera's local position from its
		/// starting offset toward primaryCameraOutOfBoundsPosition.
		/// </summary>
		public float Distance{
			get{
				return distance;
			}
			set{
				distance = Mathf.Clamp01(value);
			}
		}
		public float FieldOfView{
			set{
				primaryCamera.fieldOfView = raycastCamera.fieldOfView = value;
			}
		}

		public AnimationCurve OutOfBoundsCameraAngle{
			get{
				return outOfBoundsCameraAngle;
			}
		}
		[SerializeField]
		private AnimationCurve outOfBoundsCameraAngle;
		/// <summary>
		/// Works from the target yaw, not the current one. With an offset of 45 and a target yaw of
		/// 135, (135-45)/90 gives quarter 1, so Rotate(1) asks for quarter 2, which is yaw 225.
		/// </summary>
		public void Rotate(int byQuaters, bool immediatly = false){
			int quaters = Mathf.RoundToInt((targetRotation.eulerAngles.y - TXSetup.cameraRotationOffset) / 90);
			RotateTo(quaters + byQuaters, immediatly);
		}
		/// <summary>
		/// OnCameraRotate gets the quarter count as passed, unwrapped, so it can be negative or
		/// above 3.
		/// </summary>
		public void RotateTo(int quaters, bool immediatly){
			float rotation = Mathf.Round(90 * quaters) + TXSetup.cameraRotationOffset;
			targetRotation = Quaternion.Euler(0, rotation, 0);
			if(immediatly){
				rayCastContainer.rotation = cameraContainer.rotation = targetRotation;
			}
			OnCameraRotate(quaters);
		}
		/// <summary>
		/// Offsets from the eased current position, not from the pending target.
		/// </summary>
		public void PanBy(Vector3 worldspaceDelta, bool immediatly = false){
			PanTo(cameraPosition + worldspaceDelta, immediatly);
		}
		public void PanByCameraSpace(Vector3 delta, bool immediatly = false){
			PanTo(cameraContainer.TransformPoint(delta), immediatly);
		}
		/// <summary>
		/// Only x and z are clamped to the playing area; y passes through unchanged.
		/// </summary>
		public void PanTo(Vector3 position, bool immediatly){
			cameraTargetPosition = OuterBounds(position);
			if(immediatly){
				cameraPosition = cameraTargetPosition;
			}
		}
		void Update(){
			if (LevelSetup.instance == null)
				return;
			cameraPosition = Vector3.Lerp(cameraPosition, cameraTargetPosition, Time.deltaTime * easePositionSpeed);
			rayCastContainer.position = cameraPosition;
			rayCastContainer.rotation = Quaternion.Slerp(rayCastContainer.rotation, targetRotation, Time.deltaTime * rotationSpeed);

			Vector3 p = cameraPosition;
			Vector3 bounds = OuterBounds(p);
			Vector3 deltaOut = p - bounds;
			float magnitude = deltaOut.magnitude;
			// Example: with playingAreaSize.x of 10 and a position x of 12, bounds x is 10 and the
			// overshoot is 2, so the container sits at 10 plus outOfBoundsDamp(2).
			if(IsOutOfBounds(cameraPosition)){
				float newMag = outOfBoundsDamp.Evaluate(magnitude);
				p = bounds + deltaOut.normalized * newMag;
			}

			primaryCamera.transform.localPosition = Vector3.Lerp(originalLocalCameraPos, primaryCameraOutOfBoundsPosition, distance);
			cameraContainer.position = p;
			cameraContainer.rotation = rayCastContainer.rotation;
			primaryCamera.transform.LookAt(cameraContainer);
		    if(OnUpdated != null){
                OnUpdated();
            }
		}

		void OnDrawGizmos(){
			if (LevelSetup.instance == null)
				return;
			// Clamping the far corners yields the playing-area rectangle from (0,0,0) to (size.x,
			// 0, size.z) at height zero.
			Vector3 min = OuterBounds(new Vector3(-9999, 0, -9999));
			Vector3 max = OuterBounds(new Vector3(9999, 0, 9999));
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(min, new Vector3(max.x, 0, min.z));
			Gizmos.DrawLine(new Vector3(max.x, 0, min.z), max);
			Gizmos.DrawLine(max, new Vector3(min.x, 0, max.z));
			Gizmos.DrawLine(new Vector3(min.x, 0, max.z), min);

			min = OuterBounds(min);
			max = OuterBounds(max);
			Gizmos.color = Color.red;
			Gizmos.DrawLine(min, new Vector3(max.x, 0, min.z));
			Gizmos.DrawLine(new Vector3(max.x, 0, min.z), max);
			Gizmos.DrawLine(max, new Vector3(min.x, 0, max.z));
			Gizmos.DrawLine(new Vector3(min.x, 0, max.z), min);

		}

		/// <summary>
		/// The comparisons are strict, so a position exactly on an edge counts as inside.
		/// </summary>
		private bool IsOutOfBounds(Vector3 position){
			if (position.z < 0) return true;
			if (position.x < 0) return true;
			if (position.z > LevelSetup.instance.playingAreaSize.z) return true;
			if (position.x > LevelSetup.instance.playingAreaSize.x) return true;
			return false;
		}
		private Vector3 OuterBounds(Vector3 position){
			if (position.z < 0) position.z = 0;
			else if (position.z > LevelSetup.instance.playingAreaSize.z) position.z = LevelSetup.instance.playingAreaSize.z;
			if (position.x < 0) position.x = 0;
			else if (position.x > LevelSetup.instance.playingAreaSize.x) position.x = LevelSetup.instance.playingAreaSize.x;
			return position;
		}
	}
}
