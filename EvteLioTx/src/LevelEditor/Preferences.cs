using UnityEditor;
using UnityEngine;

namespace EvteLio.Tx.LevelEditor
{
	/// <summary>
	/// Handles the preferences for the level editor (see TXEditorMenu)
	/// </summary>
	public class Preferences
	{

		/// <summary>
		/// Path to where the game data folder is located on disk
		/// (Path have to be absolute)
		/// </summary>
		private static string _pathToGame;

		/// <summary>
		/// Gets or sets the path to game on disk
		/// </summary>
		/// <value>Path to game on disk</value>
		public static string PathToGame {
			get {
				// A missing or empty preference shows an error dialog and returns null, so callers
				// must handle null.
				if (!EditorPrefs.HasKey("PathToGame") || EditorPrefs.GetString("PathToGame") == "")
				{
					EditorUtility.DisplayDialog("Absolute path to game", "Error exporting asset bundle!\nPath to game not set up in preferences.", "OK");
					return null;
				}
				return EditorPrefs.GetString("PathToGame");
			}
			set {
				EditorPrefs.SetString("PathToGame", value);
			}
		}

        [PreferenceItem("TXEditor")]
		public static void PreferencesGUI()
		{
			// On first draw the path is seeded from the stored preference, or from this project's
			// Assets folder if none is stored yet.
			if (string.IsNullOrEmpty(_pathToGame)) {
				if (!EditorPrefs.HasKey("PathToGame")) {
					EditorPrefs.SetString("PathToGame", Application.dataPath);
				}
				_pathToGame = EditorPrefs.GetString ("PathToGame");
			}

			EditorGUILayout.BeginHorizontal();
			EditorGUILayout.LabelField("Game data folder", GUILayout.Width(100));
			string newPath = EditorGUILayout.TextField(_pathToGame);
			bool renewPath = false;
			if (GUILayout.Button("...", GUILayout.Width(25)))
			{
				renewPath = true;
			}
			EditorGUILayout.EndHorizontal();
			EditorGUILayout.HelpBox("This must be the absolute path to the games data folder (Assets folder for the source game project)", MessageType.Info);
			// Each edit in the text field is written to EditorPrefs at once.
			if(newPath != _pathToGame) {
				//Update
				PathToGame = _pathToGame = newPath;
			}

			if (renewPath) {
				// A cancelled folder panel returns an empty string, which leaves the current path
				// as it is.
				string selectedPath = EditorUtility.OpenFolderPanel ("Select Game data folder", _pathToGame, "Data");
				if (!string.IsNullOrEmpty(selectedPath)) {
					PathToGame = _pathToGame = newPath = selectedPath;
				}
			}
		}
	}
}
