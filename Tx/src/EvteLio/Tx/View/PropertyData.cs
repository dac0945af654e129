using System;

namespace EvteLio.Tx.View
{
    [Serializable]
    public class PropertyData
    {
        public bool BlockLoS;
        public bool ProvidesCover;
        public bool BlockMovement;
        public float Destructability;
    }
}
