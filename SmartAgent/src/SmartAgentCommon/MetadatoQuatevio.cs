/*
 * Holds one metadata entry as five mutable fields: name, value, required flag, SDK index type and
 * position. The constructor fills them through fillMetadato, and each field is also exposed by a
 * get/set property with no checks, so null names or values and any position are stored as given. A
 * static helper turns a type name string into an SDK index-type value, falling back to STRING when
 * nothing matches.
 */
using System;

namespace SmartAgentCommon
{
    class MetadatoQuatevio
    {
        private string name;
        private string value;
        private bool required;
        private SdC_ConservazioneSDK.CostantiSdC.IndexTypes indexType;
        private int position;

        public MetadatoQuatevio(string name, string value, bool required, SdC_ConservazioneSDK.CostantiSdC.IndexTypes indexType, int position)
        {
            // Construction goes through fillMetadato, so creating an entry and refilling it later
            // assign the same fields in one place.
            fillMetadato(name, value, required, indexType, position);
        }

        /// <summary>
        /// Overwrites all five fields together, so an existing instance can be reused for a
        /// different entry without building a new object.
        /// </summary>
        public void fillMetadato(string name, string value, bool required, SdC_ConservazioneSDK.CostantiSdC.IndexTypes indexType, int position)
        {
            this.name = name;
            this.value = value;
            this.required = required;
            this.indexType = indexType;
            this.position = position;
        }

        public string Name
        {
            get {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Value
        {
            get
            {
                return this.value;
            }
            set {
                this.value = value;
            }
        }

        public bool Required
        {
            get {
                return this.required;
            }
            set {
                this.required = value;
            }
        }

        public SdC_ConservazioneSDK.CostantiSdC.IndexTypes IndexType
        {
            get {
                return this.indexType;
            }
            set {
                this.indexType = value;
            }
        }

        public int Position
        {
            get {
                return this.position;
            }
            set {
                this.position = value;
            }
        }

        /// <summary>
        /// Compares the input with each enum member's ToString name using exact, case-sensitive
        /// string equality. For example "DATE" gives DATE, while "date" or " DATE" matches nothing
        /// and gives STRING.
        /// </summary>
        public static SdC_ConservazioneSDK.CostantiSdC.IndexTypes stringToIndexTypes(string indexT)
        {
            // STRING is the result for null, empty or unrecognised input, so callers never get an
            // error from this method.
            var tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.STRING;

            if (!string.IsNullOrEmpty(indexT))
            {
                // The checks are separate ifs rather than an else-if chain, so every comparison
                // runs and the last one that matches sets the result.
                if (SdC_ConservazioneSDK.CostantiSdC.IndexTypes.BOOLEAN.ToString().Equals(indexT))
                {
                    tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.BOOLEAN;
                }
                if (SdC_ConservazioneSDK.CostantiSdC.IndexTypes.SINGLESELECT.ToString().Equals(indexT))
                {
                    tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.SINGLESELECT;
                }

                if (SdC_ConservazioneSDK.CostantiSdC.IndexTypes.DATE.ToString().Equals(indexT))
                {
                    tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.DATE;
                }

                if (SdC_ConservazioneSDK.CostantiSdC.IndexTypes.MULTISELECT.ToString().Equals(indexT))
                {
                    tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.MULTISELECT;
                }

                if (SdC_ConservazioneSDK.CostantiSdC.IndexTypes.NUMBER.ToString().Equals(indexT))
                {
                    tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.NUMBER;
                }

                if (SdC_ConservazioneSDK.CostantiSdC.IndexTypes.SUBSTRING.ToString().Equals(indexT))
                {
                    tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.SUBSTRING;
                }

                if (SdC_ConservazioneSDK.CostantiSdC.IndexTypes.EMBEDDED.ToString().Equals(indexT))
                {
                    tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.EMBEDDED;
                }

                // This match only confirms the default already set above and does not change the
                // outcome.
                if (SdC_ConservazioneSDK.CostantiSdC.IndexTypes.STRING.ToString().Equals(indexT))
                {
                    tipo = SdC_ConservazioneSDK.CostantiSdC.IndexTypes.STRING;
                }
            }

            return tipo;
        }


    }
}
