/*
 * Holds one metadata index of a deposited file as a name and a raw text value, reads and writes it
 * as an Index element, and converts the text to a typed value using an index definition.
 * GetIndexValue always runs CheckIndexValue first and throws its message on failure, so the
 * parsing that follows uses formats and separator rules the check has already accepted. Both
 * methods accept commas as decimal separators and, with the default format, dots as time
 * separators. Both skip every check when the definition has no type or the value is empty.
 * IndexCurrencyValue carries a currency result as a double together with its exact invariant text.
 */
using log4net;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SdC_ConservazioneSDK.Xml.Versamento
{
    public class IndexFilePdV : PdV_Element
    {
        // Campi del versamento
        public int IndexNumber { get; set; }
        public String IndexName { get; set; }
        public String IndexValue { get; set; }

        public IndexFilePdV()
        {
        }

        public IndexFilePdV(XElement node, Version version)
        {
            Load(node, version);
        }

        /// <summary>
        /// Name and Value must both be present; the version argument is not used here.
        /// </summary>
        public override void Load(XElement node, Version version)
        {
            IndexName = node.Element("Name").Value;
            IndexValue = node.Element("Value").Value;
        }

        public override XElement Save(Version version)
        {
            // Only the name and value are written, both as CDATA; the number survives a round trip
            // only through the order in which FilePdV writes the elements.
            XElement element = new XElement("Index");
            element.Add(new XElement("Name", new XCData(IndexName)));
            element.Add(new XElement("Value", new XCData(IndexValue)));

            return element;
        }

        /// <summary>
        /// Prende il valore dell'indice tipizzandolo rispetto alla definizione.
        /// </summary>
        /// <param name="def"></param>
        /// <returns></returns>
        public object GetIndexValue(IndexDefPdV def)
        {
            String err;
            if (!CheckIndexValue(def, out err))
            {
                // Validation comes first, so every parse below works on text already known to
                // convert.
                throw new ConservazioneException(err);
            }

            // With no type the raw string is returned, even when it is null or empty.
            if (def.IndexType == null)
            {
                return this.IndexValue;
            }
            else
            {
                // An empty value is accepted for every type: a String index returns it unchanged
                // (null or empty), and every other type returns null.
                if (String.IsNullOrEmpty(this.IndexValue))
                {
                    if (def.IndexType == CostantiSdC.IndexTypes.String)
                        return this.IndexValue;
                    else
                        return null;
                }

                // Text form of the type, used in the message of the default case.
                String indexTypeTxt = UtilClient.IndexTypeToString(def.IndexType.Value);
                switch (def.IndexType)
                {
                    case CostantiSdC.IndexTypes.Boolean:
                        return Convert.ToBoolean(this.IndexValue);
                    case CostantiSdC.IndexTypes.Date:
                        DateTime dtValore;
                        if (String.IsNullOrEmpty(def.IndexFormatString))
                        {
                            dtValore = DateTime.ParseExact(this.IndexValue, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            dtValore = DateTime.ParseExact(this.IndexValue, def.IndexFormatString, System.Globalization.CultureInfo.InvariantCulture);
                        }
                        // The time part is dropped and the kind is set to Utc without shifting the
                        // clock, so the calendar day read is the day returned.
                        dtValore = DateTime.SpecifyKind(dtValore.Date, DateTimeKind.Utc);
                        return dtValore;
                    case CostantiSdC.IndexTypes.DateTimeUTC:
                        DateTime dtUtcValore;
                        if (String.IsNullOrEmpty(def.IndexFormatString))
                        {
                            // sostituisce il separatore decimale per i secondi, da punto a due punti "."-->":"
                            String dt = this.IndexValue.Replace(".", ":");
                            // With the default format, dots are rewritten to colons, so a time
                            // written as 14.30.05 is read as 14:30:05. AssumeUniversal without
                            // AdjustToUniversal reads the text as UTC and returns it converted to
                            // local time.
                            dtUtcValore = DateTime.ParseExact(dt, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                        }
                        else
                        {
                            // A format string from the definition replaces the default pattern and
                            // is used as given, without the dot-to-colon rewrite.
                            dtUtcValore = DateTime.ParseExact(this.IndexValue, def.IndexFormatString, System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                        }
                        return dtUtcValore;
                    case CostantiSdC.IndexTypes.Double:
                        // sostituisce il separatore decimale, da virgola a punto ",."-->"."
                        String doubleText = this.IndexValue.Replace(",", ".");
                        // Commas become dots before parsing, so 1,5 gives 1.5; 1.234,56 never
                        // reaches this line because the check finds two separators and rejects it.
                        return Double.Parse(doubleText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                    case CostantiSdC.IndexTypes.Currency:
                        // sostituisce il separatore decimale, da virgola a punto ",."-->"."
                        String currencyText = this.IndexValue.Replace(",", ".");
                        // Decimal parsing keeps the written scale, so 10,50 gives 10.50: the
                        // wrapper's Text is 10.50 and its Value is 10.5.
                        Decimal dvalue = Decimal.Parse(currencyText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                        IndexCurrencyValue currency = new IndexCurrencyValue(dvalue);

                        return currency;
                    case CostantiSdC.IndexTypes.Int32:
                        // Convert and TryParse both use the current culture here, so the check and
                        // the conversion accept the same text.
                        return Convert.ToInt32(this.IndexValue);
                    case CostantiSdC.IndexTypes.Int64:
                        return Convert.ToInt64(this.IndexValue);
                    case CostantiSdC.IndexTypes.String:
                        return this.IndexValue;
                    default:
                        throw new ConservazioneException(String.Format("Tipo di indice NON valido. Tipo indice: {0}", indexTypeTxt));
                }
            }
        }

        // controllo sul valore, rispetto al tipo di dato da definizione
        public Boolean CheckIndexValue(IndexDefPdV def, out String message)
        {
            // Only a null definition fails before the type is examined; a missing type or an empty
            // value passes without any check.
            message = String.Empty; // string.Empty se :ok, Message se :ko
            if (def == null)
            {
                message = "Definizione dell'indice NON specificata.";
                return false;
            }

            if (!def.IndexType.HasValue)
            {
                // Se il tipo è nullo non vanno effettuati controlli sul valore
                return true;
            }

            if (String.IsNullOrEmpty(this.IndexValue))
            {
                // Se il valore è nullo non vanno effettuati controlli sul valore
                return true;
            }

            Boolean result = false;

            // Text form of the type, used in both failure messages.
            String indexType = UtilClient.IndexTypeToString(def.IndexType.Value);
            switch (def.IndexType)
            {
                case CostantiSdC.IndexTypes.Boolean:
                    Boolean boolResult;
                    // Boolean.TryParse accepts only true or false in any letter case, with
                    // surrounding spaces allowed; 1 or yes fail.
                    result = Boolean.TryParse(this.IndexValue, out boolResult);
                    break;

                case CostantiSdC.IndexTypes.Date:
                    DateTime date;
                    if (String.IsNullOrEmpty(def.IndexFormatString))
                    {
                        // Exact match in the invariant culture with no styles, so leading or
                        // trailing spaces make the value fail.
                        result = DateTime.TryParseExact(
                            this.IndexValue,
                            "dd/MM/yyyy",
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None,
                            out date);
                    }
                    else
                    {
                        result = DateTime.TryParseExact(
                            this.IndexValue,
                            def.IndexFormatString,
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None,
                            out date);
                    }
                    break;

                case CostantiSdC.IndexTypes.DateTimeUTC:
                    DateTime dateTime;
                    if (String.IsNullOrEmpty(def.IndexFormatString))
                    {
                        // sostituisce il separatore decimale per i secondi, da punto a due punti "."-->":"
                        String dt = this.IndexValue.Replace(".", ":");
                        // Applies the same dot-to-colon rewrite as GetIndexValue, so the check
                        // accepts exactly what the conversion will parse.
                        result = DateTime.TryParseExact(
                            dt,
                            "dd/MM/yyyy HH:mm:ss",
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.AssumeUniversal,
                            out dateTime);
                    }
                    else
                    {
                        result = DateTime.TryParseExact(
                            this.IndexValue,
                            def.IndexFormatString,
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.AssumeUniversal,
                            out dateTime);
                    }
                    break;

                case CostantiSdC.IndexTypes.Double:
                    Double doubleResult;
                    // sostituisce il separatore decimale, da virgola a punto ",."-->"."
                    String doubleText = this.IndexValue.Replace(",", ".");
                    // After the comma swap, 1.234,56 becomes 1.234.56 with two dots; it is
                    // rejected with a message giving the count 2 instead of the generic one.
                    Int32 cdoubleCount = doubleText.Count(c => c == '.');
                    if (cdoubleCount > 1)
                    {
                        result = false;
                        message = String.Format("Sono presenti {0} caratteri separatori decimali all'interno del valore", cdoubleCount);
                    }
                    else
                    {
                        // NumberStyles.Any also admits a sign, parentheses, an exponent, a
                        // currency symbol and surrounding white space in the invariant culture.
                        result = Double.TryParse(doubleText,
                                                 System.Globalization.NumberStyles.Any,
                                                 System.Globalization.CultureInfo.InvariantCulture,
                                                 out doubleResult);
                    }
                    break;

                case CostantiSdC.IndexTypes.Currency:
                    decimal decimalResult;
                    // sostituisce il separatore decimale, da virgola a punto ",."-->"."
                    String decimalText = this.IndexValue.Replace(",", ".");
                    Int32 cdecimalCount = decimalText.Count(c => c == '.');
                    if (cdecimalCount > 1)
                    {
                        result = false;
                        message = String.Format("Sono presenti {0} caratteri separatori decimali all'interno del valore", cdecimalCount);
                    }
                    else
                    {
                        // Checked with decimal parsing, the same type GetIndexValue then converts
                        // to.
                        result = Decimal.TryParse(decimalText,
                                                  System.Globalization.NumberStyles.Any,
                                                  System.Globalization.CultureInfo.InvariantCulture,
                                                  out decimalResult);
                    }
                    break;

                case CostantiSdC.IndexTypes.Int32:
                    Int32 intResult;
                    // TryParse returns false for numbers outside the Int32 range, so an overflow
                    // is reported as an invalid value instead of being thrown.
                    result = Int32.TryParse(this.IndexValue, out intResult);
                    break;

                case CostantiSdC.IndexTypes.Int64:
                    Int64 longResult;
                    result = Int64.TryParse(this.IndexValue, out longResult);
                    break;

                case CostantiSdC.IndexTypes.String:
                    // Any non-empty text is a valid string index.
                    result = true;
                    break;

                default:
                    // A type value outside the known cases fails here, so GetIndexValue throws
                    // this message before it reaches its own default case.
                    result = false;
                    message = String.Format("Tipo di indice NON valido. Tipo indice: {0}", indexType);
                    break;
            }

            // Covers the cases that set no specific reason, giving a message with the type and the
            // offending value.
            if (!result && String.IsNullOrEmpty(message))
            {
                message = String.Format("Il valore dell'indice per il documento NON è valido. Tipo indice: {0}. Valore: {1}", indexType, this.IndexValue);
            }

            return result;
        }
    }

    /// <summary>
    /// Currency result of GetIndexValue: Value is a double for arithmetic, and Text is the exact
    /// decimal in invariant form with a dot separator.
    /// </summary>
    public class IndexCurrencyValue
    {
        public IndexCurrencyValue() { }

        public IndexCurrencyValue(Decimal value)
        {
            // A double cannot hold every decimal exactly, and the Text property beside it keeps
            // the exact decimal text.
            this.Value = Convert.ToDouble(value);
            this.Text = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public Double Value { get; set; }
        public String Text { get; set; }
    }
}
