using UnityEngine;
using UnityEditor;

namespace EvteLio.Tx.LevelEditor {
	[ExecuteInEditMode]
	public class AssetGroup : MonoBehaviour 
	{

		public Vector3 originalPosition;
		public Quaternion originalRotation;
		public Vector3 originalScale;

		public bool lockTransform = false;
		public bool selected = false;

		void Awake() {
			// Turned off in play mode; the transform lock only works while editing.
			if (Application.isPlaying) {
				this.enabled = false;
			}
		}

		// Update is called once per frame
		public void Update () 
		{
			if (!selected) {
				return;
			}

			// While locked and selected, the group is snapped back to its stored transform every
			// editor update.
			if (lockTransform) {
				//Keep the group at its locked transform
				transform.position = originalPosition;
				transform.rotation = originalRotation;
				transform.localScale = originalScale;
			}

		}

	}
}
