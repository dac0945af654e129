/*
 * Editor validation snaps the light's local rotation back to (90, 0, 0), aiming it straight down,
 * whenever it drifts.
 */
using UnityEngine;

namespace EvteLio.Tx.View
{
	public class GlobalLightAsset : AssetView 
	{
		public GlobalLightAsset()
		{
		}

		void OnValidate (){
			if (Vector3.SqrMagnitude(transform.localEulerAngles - new Vector3 (90, 0, 0)) > 1)
			{
				transform.localEulerAngles = new Vector3 (90, 0, 0);
			}
		}
	}
}
