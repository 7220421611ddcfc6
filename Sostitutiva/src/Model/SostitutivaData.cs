using System;
using System.Collections.Generic;

namespace Sostitutiva.Model
{
    /// <summary>
    /// Rappresenta l'insieme di documenti da archiviare.
    /// </summary>
    public class SostitutivaData
    {
        /// <summary>
        /// Documenti da archiviare.
        /// </summary>
        public List<Record> Records
        {
            // Starts as null; nothing in this class creates the list.
            get;
            set;
        }

        /// <summary>
        /// Famiglia di Documenti
        /// </summary>
        public Family Family
        {
            get;
            set;
        }

        /// <summary>
        /// Descrizione libera del servizio di archiviazione
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Responsabile
        /// </summary>
        public User Responsible
        {
            get;
            set;
        }

        /// <summary>
        /// Delegato
        /// </summary>
        public User Delegate
        {
            get;
            set;
        }
        /// <summary>
        /// True when either Responsible or Delegate is null; both must be assigned to count as
        /// complete. A User with empty fields still counts as set.
        /// </summary>
        public bool IncompleteUsers() 
        {  return this.Responsible == null || this.Delegate == null;  }
    }
}
