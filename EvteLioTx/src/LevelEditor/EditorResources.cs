/*
 * Loads editor GUI textures from fixed project asset paths on first access and keeps them in
 * static fields, so later reads return the cached object without another load. It also builds a
 * compact image button style and offers a button that steps through an icon array. Each getter
 * reloads whenever its field compares equal to null, which in Unity also covers a destroyed
 * object, so a missing asset is looked up again on every access.
 */
using UnityEngine;

namespace EvteLio.Tx.LevelEditor
{
	public static class EditorResources
	{
		private static Texture2D _tileFrame;
		private static Texture2D _tileIcon_L__, _tileIcon_LC_, _tileIcon_L_M, _tileIcon_LCM, _tileIcon__C_, _tileIcon__CM, _tileIcon___M, _tileIcon____;
		private static Texture2D[] _tileIcons;
		
		public static Texture2D tileFrame
		{
			get
			{
				if(_tileFrame == null)
				{
					_tileFrame = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/GUI/tileFrame.png") as Texture2D;
				}
				return _tileFrame;
			}
		}

		public static Texture2D tileIcon_L__
		{
			get
			{
				if(_tileIcon_L__ == null)
				{
					_tileIcon_L__ = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/tile/icon_L--.png") as Texture2D;
				}
				return _tileIcon_L__;
			}
		}
		
		public static Texture2D tileIcon_LC_
		{
			get
			{
				if(_tileIcon_LC_ == null)
				{
					_tileIcon_LC_ = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/tile/icon_LC-.png") as Texture2D;
				}
				return _tileIcon_LC_;
			}
		}	

		public static Texture2D tileIcon_L_M
		{
			get
			{
				if(_tileIcon_L_M == null)
				{
					_tileIcon_L_M = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/tile/icon_L-M.png") as Texture2D;
				}
				return _tileIcon_L_M;
			}
		}	

		public static Texture2D tileIcon_LCM
		{
			get
			{
				if(_tileIcon_LCM == null)
				{
					_tileIcon_LCM = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/tile/icon_LCM.png") as Texture2D;
				}
				return _tileIcon_LCM;
			}
		}

		public static Texture2D tileIcon__C_
		{
			get
			{
				if(_tileIcon__C_ == null)
				{
					_tileIcon__C_ = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/tile/icon_-C-.png") as Texture2D;
				}
				return _tileIcon__C_;
			}
		}
		
		public static Texture2D tileIcon__CM
		{
			get
			{
				if(_tileIcon__CM == null)
				{
					_tileIcon__CM = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/tile/icon_-CM.png") as Texture2D;
				}
				return _tileIcon__CM;
			}
		}	
		
		public static Texture2D tileIcon___M
		{
			get
			{
				if(_tileIcon___M == null)
				{
					_tileIcon___M = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/tile/icon_--M.png") as Texture2D;
				}
				return _tileIcon___M;
			}
		}

		public static Texture2D tileIcon____
		{
			get
			{
				if(_tileIcon____ == null)
				{
					_tileIcon____ = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/tile/icon_---.png") as Texture2D;
				}
				return _tileIcon____;
			}
		}
		
		/// <summary>
		/// Built once from the icon getters, which also triggers their loads; callers index it by a
		/// number from 1 to 8, and the order of assignment here fixes which icon each number gives.
		/// </summary>
		public static Texture2D[] tileIcons
		{
			get
			{
				// Slot 0 is never assigned and stays null; slots 1 to 8 hold each icon once.
				if(_tileIcons == null)
				{
					_tileIcons = new Texture2D[9];
					_tileIcons[1] = tileIcon_L__;
					_tileIcons[2] = tileIcon__C_;
					_tileIcons[3] = tileIcon_LC_;
					_tileIcons[4] = tileIcon____;
					_tileIcons[5] = tileIcon___M;
					_tileIcons[6] = tileIcon_L_M;
					_tileIcons[7] = tileIcon__CM;
					_tileIcons[8] = tileIcon_LCM;
				}
				return _tileIcons;
			}
		}

		private static GUIStyle _imageButtonStyle;
		public static GUIStyle imageButtonStyle
		{
			get
			{
				if(_imageButtonStyle == null)
				{
					// Copies the current skin's Button style so that clearing margin and padding
					// leaves the shared skin untouched; the result is a fixed 21 by 21 pixel
					// button with no space around or inside it.
					_imageButtonStyle = new GUIStyle(GUI.skin.GetStyle("Button"));
					_imageButtonStyle.margin = new RectOffset();
					_imageButtonStyle.padding = new RectOffset();
					_imageButtonStyle.fixedWidth = 21;
					_imageButtonStyle.fixedHeight = 21;
				}
				return _imageButtonStyle;
			}
		}

		private static Texture2D _exclamationIcon;
		public static Texture2D exclamationIcon
		{
			get
			{
				if(_exclamationIcon == null)
				{
					_exclamationIcon = UnityEditor.AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Textures/GUI/exclamation_icon.png") as Texture2D;
				}
				return _exclamationIcon;
			}
		}

		/// <summary>
		/// Draws icons[selected] as a button in the Label style and returns the next index on a
		/// click, wrapping past the end: with 9 icons, selected 8 gives (8 + 1) % 9 = 0. Otherwise
		/// the same index comes back, so callers store the result on every GUI pass; selected must
		/// lie within the array.
		/// </summary>
		public static int CycleButton (Texture2D[] icons, int selected)
		{
			if (GUILayout.Button (icons [selected], "Label"))
				return (selected + 1) % icons.Length;
			return selected;
		}
	}
}
