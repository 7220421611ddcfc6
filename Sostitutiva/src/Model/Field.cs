using System;

namespace Sostitutiva.Model
{
    /// <summary>
    /// Rappresenta un'informazione qualsiasi
    /// </summary>
    public class Field
    {
        /// <summary>
        /// Enumerazione Tipo di Campo
        /// </summary>
        public enum FieldType
        {
            String, Date, Integer, Double
        }

        /// <summary>
        /// Etichetta della Metadato
        /// </summary>
        public string Name
        {
            set;
            get;
        }

        /// <summary>
        /// Identificativo univoco della Metadato
        /// </summary>
        public int Id
        {
            set;
            get;
        }

        /// <summary>
        /// Tipo di Campo
        /// </summary>
        public FieldType Type
        {
            set;
            get;
        }

        public override string ToString()
        {
            return String.Format("{0}-{1}", Id, Name);
        }

        /// <summary>
        /// Valore
        /// </summary>
        public object Value
        {
            set;
            get;
        }



        public Field Clone()
        {
            return new Field()
            {
                Id = this.Id,
                Name = this.Name,
                Type = this.Type,
                Value = this.Value
            };
        }
    }
}
