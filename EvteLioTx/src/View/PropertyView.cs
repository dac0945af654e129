/*
 * Shows one set of tile properties in the editor. Line of sight, cover and movement are each kept
 * twice: as a renderer's enabled state, and as a flag in the PropertyData given to FromData. The
 * getters read the renderers, while destructability lives only in the data. The renderer states
 * also yield a three-letter code that picks the tile's icon texture.
 */
using UnityEngine;
using EvteLio.Tx.LevelEditor;

namespace EvteLio.Tx.View
{
    public class PropertyView : MonoBehaviour
    {

        [SerializeField] private Renderer coverRenderer;
        [SerializeField] private Renderer loSRenderer;
        [SerializeField] private Renderer movementRenderer;

        /// <summary>
        /// Set by FromData. The property setters write into it, so they need FromData to have been
        /// called first, and their edits reach the same object the caller passed in.
        /// </summary>
        private PropertyData propertyData;

        //Used for outside blocks to share data with inside blocks
        public PropertyView sharedProperty;

        public bool blockLoS
        {
            get { return loSRenderer.enabled; }
            set { 
                loSRenderer.enabled = value;
                propertyData.BlockLoS = value;
            }
        }

        public bool providesCover
        {
            get { return coverRenderer.enabled; }
            set { 
                coverRenderer.enabled = value;
                propertyData.ProvidesCover = value;
            }
        }

        public bool blockMovement
        {
            get { return movementRenderer.enabled; }
            set {
                movementRenderer.enabled = value;
                propertyData.BlockMovement = value;
            }
        }

        public float destructability
        {
            get { return propertyData.Destructability; }
            set { propertyData.Destructability = value; }
        }

        public void FromData(PropertyData propertyData)
        {
            // Stored before the setters run, so they write into the new data rather than the
            // previous one.
            this.propertyData = propertyData;
            blockLoS = propertyData.BlockLoS;
            blockMovement = propertyData.BlockMovement;
            providesCover = propertyData.ProvidesCover;
            destructability = propertyData.Destructability;
        }

        public PropertyData AsData()
        {
            var d = new PropertyData();
            d.BlockLoS = blockLoS;
            d.BlockMovement = blockMovement;
            d.ProvidesCover = providesCover;
            d.Destructability = destructability;
            return d;
        }

        public string GetIconAsString()
        {
            // Letters mark enabled renderers by position: L for line of sight, C for cover, M for
            // movement, so line of sight plus movement gives "L-M". With no line-of-sight renderer
            // the result is "---".
            char[] icons = new char[] { '-', '-', '-'};

            if (loSRenderer == null)
            {
                return new string(icons);
            }

            if (loSRenderer.enabled)
                icons[0] = 'L';

            if (coverRenderer.enabled)
                icons[1] = 'C';

            if (movementRenderer.enabled)
                icons[2] = 'M';
            
            return new string(icons);

        }

        public Texture2D GetIconTexture()
        {
            
            string icons = GetIconAsString();

            if (icons == "L--")
                return EditorResources.tileIcon_L__;
            if (icons == "LC-")
                return EditorResources.tileIcon_LC_;
            if (icons == "-C-")
                return EditorResources.tileIcon__C_;
            if (icons == "--M")
                return EditorResources.tileIcon___M;
            if (icons == "L-M")
                return EditorResources.tileIcon_L_M;
            if (icons == "-CM")
                return EditorResources.tileIcon__CM;
            if (icons == "LCM")
                return EditorResources.tileIcon_LCM;


            // The seven checks above plus this fallback cover all eight codes, so "---" lands
            // here.
            return EditorResources.tileIcon____;

        }

    }

}
