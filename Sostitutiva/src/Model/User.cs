/*
 * Describes a person by name, surname, tax code and role; SostitutivaData uses it for Responsible
 * and Delegate, and Check throws if either is null.
 */
namespace Sostitutiva.Model
{
    /// <summary>
    /// Rappresenta un Responsabile della Conservazione
    /// </summary>
    public class User
    {
        public string Name
        {
            get;
            set;
        }

        public string Surname
        {
            get;
            set;
        }

        public string TaxCode
        {
            get;
            set;
        }

        public string Role
        {
            get;
            set;
        }
    }
}
