/*
 * Static helpers for Unity scene work: reflection dumps for debugging, searches up and down the
 * Transform hierarchy by name, tag or component, combined renderer bounds, bulk child destruction
 * and per-component Vector3 math. The methods hold no state, and the recursive searches stop at
 * the first match or at the root.
 */
using System;
using System.Reflection;
using UnityEngine;
using EvteLio.Tx.Entities;

namespace EvteLio.Tx.Helpers{
	public static class ReflectionHelper
	{
		/// <summary>
		/// Lists the instance fields of the object's runtime type, public and private, with their
		/// current values. Each field goes on its own line after a header with the type name and
		/// field count. Private fields declared only on base classes do not appear.
		/// </summary>
		public static string ListFields(System.Object obj){
			string output = "";
			Type type = obj.GetType();
			output = "Field info for type : " + type.Name;
			FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			output += " " + fields.Length;
			foreach(FieldInfo field in fields){
				output += "\n" + field.Name + " : " + field.FieldType + " = " + field.GetValue(obj);
			}
			return output;
		}

		/// <summary>
		/// Same layout as ListFields, but prints only each property's name and type and never reads
		/// its value.
		/// </summary>
		public static string ListProperties(System.Object obj){
			string output = "";
			Type type = obj.GetType();
			output = "Property info for type : " + type.Name;
			PropertyInfo[] properties = type.GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			output += " " + properties.Length;
			foreach(PropertyInfo property in properties){
				output += "\n" + property.Name + " : " + property.PropertyType;
			}
			return output;
		}

		public static string ListMembers(System.Object obj){
			return ListFields(obj) + "\n" + ListProperties(obj);
		}

		/// <summary>
		/// Writes an instance field by name, private ones included. An unknown name leaves field
		/// null, so SetValue throws NullReferenceException.
		/// </summary>
		public static void SetField(System.Object obj, string fieldname, System.Object value){
			Type type = obj.GetType();
			FieldInfo field = type.GetField(fieldname, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			field.SetValue(obj, value);
		}
	}

	public static class TransformHelper
	{	
		/// <summary>
		/// Checks the direct children of parent first, then searches each child's subtree
		/// depth-first in order, and returns the first match or null. An empty name returns parent
		/// itself.
		/// </summary>
		public static Transform FindChildRecursively(Transform parent, string childName){
			if (childName == "")
				return parent;
			Transform child = parent.FindChild(childName);
			if (child != null)
				return child;
			for(int i = 0; i < parent.childCount; i++){
				child = FindChildRecursively(parent.GetChild(i), childName);
				if (child != null)
					break;
			}
			return child;
		}
		/// <summary>
		/// Starts at the parent, so fromTransform's own name never matches; returns null once the
		/// root is passed.
		/// </summary>
		public static Transform FindParent (string name, Transform fromTransform)
		{
			if (fromTransform.parent == null)
				return null;
			if (fromTransform.parent.name == name)
				return fromTransform.parent;
			return FindParent (name, fromTransform.parent);
		}

		/// <summary>
		/// Builds a slash-separated path from the root down, e.g. root A with child B gives "A/B".
		/// </summary>
		public static string GetHierarchy(GameObject obj){
			string output = obj.name;
			while(obj.transform.parent != null){
				obj = obj.transform.parent.gameObject;
				output = obj.name + "/" + output;
			}
			return output;
		}

		public static Transform FindTransformWithTagInParents (Transform child, string tag)
		{
			if( child.parent == null){
				Debug.LogError("Cannot find tag " + tag + " in parents");
				return null;
			}
			if(child.parent.CompareTag(tag)){
				return child.parent;
			}else{
				return FindTransformWithTagInParents(child.parent, tag);
			}
		}
		/// <summary>
		/// Starts from the first renderer's bounds rather than a default Bounds, so the union does
		/// not also stretch to the world origin. With no renderers it returns zero-size bounds at
		/// root's position.
		/// </summary>
		public static Bounds GetBoundsOfAllChildMeshes(Transform root){
			Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
			if (renderers.Length == 0)
				return new Bounds(root.position, Vector3.zero);
			Bounds bounds = renderers[0].bounds;
			foreach(Renderer r in renderers){
				if (r == renderers[0])
					continue;
				bounds.Encapsulate(r.bounds);
			}
			return bounds;
		}

		/// <summary>
		/// Unlike Unity's built-in GetComponentInParent, this starts at the parent and never checks
		/// transform itself.
		/// </summary>
		public static T GetComponentInParent <T>(Transform transform) where T : Component
		{
			if(transform.parent == null){
				return null;
			}
			T t = transform.parent.GetComponent<T>();
			if(t != null){
				return t;
			}else{
				return GetComponentInParent<T>(transform.parent);
			}
		}

		public static void DestroyAllChildren (Transform parent, bool immediate)
		{
			int count = parent.childCount;
			if(immediate){
				// Walking indices from the end keeps them valid while DestroyImmediate removes
				// children at once.
				for(int i = count - 1; i >= 0; i--){
					GameObject.DestroyImmediate(parent.GetChild(i).gameObject);
				}
			}else{
				for(int i = count - 1; i >= 0; i--){
					GameObject.Destroy(parent.GetChild(i).gameObject);
				}
			}
		}
		public static void DestroyAllChildren (Transform parent)
		{
			DestroyAllChildren (parent, false);
		}


		/// <summary>
		/// Mathf.Round sends halves to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
		/// </summary>
		public static Vector3 Round(this Vector3 value){
			value.x = Mathf.Round ( value.x );
			value.y = Mathf.Round ( value.y ); 
			value.z = Mathf.Round ( value.z );
			return value;
		}
		public static Vector3 Floor(this Vector3 value){
			value.x = Mathf.Floor(value.x);
			value.y = Mathf.Floor (value.y);
			value.z = Mathf.Floor (value.z);
			return value;
		}

		/// <summary>
		/// A zero divider component gives infinity or NaN in that component.
		/// </summary>
		public static Vector3 Divide (this Vector3 value, Vector3 divider)
		{
			value.x = value.x / divider.x;
			value.y = value.y / divider.y;
			value.z = value.z / divider.z;
			return value;
		}
		public static Vector3 Multiply (this Vector3 value, Vector3 multiplier)
		{
			value.x = value.x * multiplier.x;
			value.y = value.y * multiplier.y;
			value.z = value.z * multiplier.z;
			return value;
		}
	}
}
