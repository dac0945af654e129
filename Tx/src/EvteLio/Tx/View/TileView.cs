/*
 * Links grid tiles to their four neighbours and shares one TileWall between each adjacent pair,
 * counting owners with refCount. Each neighbour setter releases the tile's old wall on that side,
 * adopts the neighbour's facing wall and increments its count. The renderers are destroyed only
 * when the last owner releases them.
 */
using UnityEngine;
using System;
using EvteLio.Tx.JObjectSerialization;

namespace EvteLio.Tx.View
{
	public class TileView : MonoBehaviour {
		[SerializeField]
		private TileView _tileToNorth;
		public TileView tileToNorth{
			get{
				return _tileToNorth;
			}
			// value must be non-null. Afterwards northWall and value.southWall are the same
			// object.
			set{
				if (northWall != null)
					northWall.Destroy();
				_tileToNorth = value;
				northWall = value.southWall;
				value.southWall.refCount++;
			}
		}
		[SerializeField]
		private TileView _tileToSouth;
		public TileView tileToSouth{
			get{
				return _tileToSouth;
			}
			set{
				if (southWall != null)
					southWall.Destroy();
				_tileToSouth = value;
				southWall = value.northWall;
				value.northWall.refCount++;
			}
		}
		[SerializeField]
		private TileView _tileToEast;
		public TileView tileToEast{
			get{
				return _tileToEast;
			}
			set{
				if (eastWall != null)
					eastWall.Destroy();
				_tileToEast = value;
				eastWall = value.westWall;
				value.westWall.refCount++;
			}
		}
		[SerializeField]
		private TileView _tileToWest;
		public TileView tileToWest{
			get{
				return _tileToWest;
			}
			set{
				if (westWall != null)
					westWall.Destroy();
				_tileToWest = value;
				westWall = value.eastWall;
				value.eastWall.refCount++;
			}
		}

		public TileWall northWall;
		public TileWall eastWall;
		public TileWall southWall;
		public TileWall westWall;

		public TileWall bottomTile;
	}

	[Serializable]
	public class TileWall
	{

		public Renderer loSRenderer;
		public Renderer coverRenderer;
		public Renderer movementRenderer;

		/// <summary>
		/// Starts at 1 for the first owner; each neighbour setter that adopts the wall adds one.
		/// </summary>
		public int refCount = 1;

		/// <summary>
		/// Treats the three enabled flags as a 3-bit number, with L=4, C=2 and M=1, and steps to
		/// the next value. For example, C and M on (3) becomes L only (4), and all on (7) wraps to
		/// none.
		/// </summary>
		public void IterateNext(){
			int current = 0;
			if (loSRenderer.enabled)
				current = 4;
			if (coverRenderer.enabled)
				current |= 2;
			if (movementRenderer.enabled)
				current |= 1;

			Debug.Log("" + current + "   " + Convert.ToString(current,2));


			current++;
			current %= 8;

			loSRenderer.enabled = (current & 4) != 0;
			coverRenderer.enabled = (current & 2) != 0;
			movementRenderer.enabled = (current & 1) != 0;
		}

		/// <summary>
		/// Decrements while the wall is shared. The last owner destroys the three renderer
		/// GameObjects, and a null loSRenderer means they are already gone.
		/// </summary>
		public void Destroy(){
			if (loSRenderer == null)
				return;
			if (refCount > 1){
				refCount--;
				return;
			}
			GameObject.DestroyImmediate(loSRenderer.gameObject);
			GameObject.DestroyImmediate(movementRenderer.gameObject);
			GameObject.DestroyImmediate(coverRenderer.gameObject);
		}

		/// <summary>
		/// Returns letters for the enabled renderers, e.g. "L-M", or "---" once the renderers are
		/// destroyed.
		/// </summary>
		public string GetCurrenAsString(){
			char[] outputString = new char[]{'-', '-', '-'};
			if (loSRenderer == null)
				return new string(outputString);

			if (loSRenderer.enabled)
				outputString[0] = 'L';
			if (coverRenderer.enabled)
				outputString[1] = 'C';
			if (movementRenderer.enabled)
				outputString[2] = 'M';
			return new string(outputString);
		}

		public Texture2D GetTexture(){
			return null;

		}
	}
}
