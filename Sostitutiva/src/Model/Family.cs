/*
 * Describes an archiving family, kept in families.xml, whose Fields must all appear in each record
 * of it.
 */
using System;
using System.Collections.Generic;

namespace Sostitutiva.Model
{
    public class Family
    {
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Id 3 and Name "Fatture" give "3-Fatture".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}-{1}", Id, Name);
        }

        public int Id
        {
            get;
            set;
        }

        public List<Field> Fields
        {
            get;
            set;
        }
    }
}
