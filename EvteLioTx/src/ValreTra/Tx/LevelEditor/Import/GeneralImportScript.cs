/*
 * Adjusts settings before each model import, except for paths containing certain folder or marker
 * names. Other models import at scale 1, with materials named after the model's materials and
 * searched for across the whole project. Under the source assets folder, '@' files skip materials,
 * normals and tangents, and the rest skip animation.
 */
using UnityEngine;
using UnityEditor;

namespace ValreTra.Tx.LevelEditor.Import
{
	/// <summary>
	/// General import script for models
	/// </summary>
	public class GeneralImportScript: AssetPostprocessor 
	{
		public GeneralImportScript()
		{}

		void OnPreprocessModel()
		{
			ModelImporter modelImporter = assetImporter as ModelImporter;
			// Lower-casing makes the substring and prefix checks below case-insensitive.
			string path = modelImporter.assetPath.ToLower();

			if(path.Contains("oldgui") || path.Contains("obsolete") || path.Contains("dont_scale")) return;


			// Global scale
			modelImporter.globalScale = 1f;
			
			// Material import settings
			modelImporter.materialName = ModelImporterMaterialName.BasedOnMaterialName;
			modelImporter.materialSearch = ModelImporterMaterialSearch.Everywhere;

			// Models in the source asset folder
			if(path.StartsWith("assets/source assets/"))
			{
				if(path.Contains("@"))
				{
					modelImporter.importMaterials = false;
					
					modelImporter.normalImportMode = ModelImporterTangentSpaceMode.None;
					modelImporter.tangentImportMode = ModelImporterTangentSpaceMode.None;
				}
				else
				{
					// Animation type is none
					modelImporter.animationType = ModelImporterAnimationType.None;
					modelImporter.importAnimation = false;
				}
			}

		}
	}
}
