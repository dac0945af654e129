/*
 * Serializable integer x, y, z tile-space coordinate whose ToString prints all three on one
 * labelled line.
 */
using System;
using UnityEngine;
using EvteLio.Tx.JObjectSerialization;

namespace EvteLio.Tx.View{
	[Serializable]
	public class TileUnit {
		public int x;
		public int y;
		public int z;

		public override string ToString (){
			return string.Format("[TilespacePosition] x:{0}, y:{1}, z:{2}", x, y, z);
		}
	}
}
