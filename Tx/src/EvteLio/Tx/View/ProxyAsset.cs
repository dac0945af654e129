using UnityEngine;
using System.Collections.Generic;
using EvteLio.Tx.JObjectSerialization;

namespace EvteLio.Tx.View
{
	/// <summary>
	/// Placeholder that records its concrete type name and, on load, replaces itself once with that
	/// component.
	/// </summary>
	public class ProxyAsset : AssetView {
		public override Dictionary<string, object> Serialize ()
		{
			Dictionary<string, object> data = base.Serialize ();
			data.Add ("classType", GetType().FullName);
			return data;
		}
		public override void Deserialize (JObject data)
		{
			// The saved full name must resolve through Type.GetType, or AddComponent gets null.
			System.Type type = System.Type.GetType(data.GetValue("classType").AsString());
			// Already the recorded class: nothing to replace, so it loads as an AssetView.
			if (type == GetType()) { base.Deserialize(data); return; }
			ProxyAsset asset = (ProxyAsset)gameObject.AddComponent(type);
			// Destroy is deferred, so deserializing into the new component is still fine here.
			Destroy(this);
			asset.Deserialize(data);
		}
	}
}
