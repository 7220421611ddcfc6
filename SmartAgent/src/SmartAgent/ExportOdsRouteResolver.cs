/*
 * Fills an ODS spreadsheet template with values from an XML data file and saves the result to a
 * new path, answering an HTTP request whose query string supplies the paths. SendResponse checks
 * PATH_DATI and PATH_OUTPUT, loads the template and the XML, then reads each LIST/ROW entry. For
 * each entry it finds the sheet named in TAB and writes VALORE into the cell at RIGA/COL through
 * InsertCellAt and InsertRowCellAt. Any exception while loading, parsing, writing or saving is
 * logged and returned as a 500 carrying the exception message. Success returns 200 with a fixed
 * message.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using AODL;
using AODL.Document;
using AODL.Document.SpreadsheetDocuments;
using AODL.Document.Content.Text;
using AODL.Document.Styles;
using AODL.Document.Content.Tables;
using AODL.Document.SpreadsheetDocuments.Tables;
using AODL.Document.SpreadsheetDocuments.Tables.Style;
using System.Xml;
using SmartAgentUtils = SmartAgentCommon.SmartAgentUtils;

namespace SmartAgent
{
    /// <summary>
    /// Endpoint HTTP per l'esportazione di un file .ods con un file .xml.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Gestisce le richieste ricevute in ingresso all'endpoint URL configurato, come da richieste http:
    /// <list type="bullet">
    /// <item>
    /// <term>/ExportOds</term>
    /// <description>Genera un file .ods a partire da un xml.</description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public class ExportOdsRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_PATH_DATI = "PATH_DATI";
        private const string PARAMETRO_PATH_OUTPUT = "PATH_OUTPUT";
        private const string PARAMETRO_PATH_TEMPLATE = "PATH_TEMPLATE";
        /// <summary>
        /// Codes read from each row's TIPO element: 1 and 4 produce text cells, 2 and 3 produce
        /// float cells, and any other code leaves the cell untouched.
        /// </summary>
        private const int TIPO_STRING = 1;
        private const int TIPO_INT = 2;
        private const int TIPO_DECIMAL = 3;
        private const int TIPO_DATE = 4;
        private const string ERR_MSG_PARAMETRO_PATH_DATI_MANCANTE = "Parametro PATH_DATI mancante";
        private const string ERR_MSG_PARAMETRO_PATH_OUTPUT_MANCANTE = "Parametro PATH_OUTPUT mancante";
        private const string ERR_MSG_PARAMETRO_PATH_TEMPLATE_MANCANTE = "Parametro PATH_TEMPLATE mancante";
        private const string INFO_MSG_EXPORT_OK = "Esportazione completata con successo";

        /// <summary>
        /// Restituisce la RouteResolverResponse creata in base ai parametri si get.
        /// </summary>
        /// <param name="agent">Oggetto SmartAgent</param>
        /// <param name="context">HttpListenerContext</param>
        /// <returns>Response da rendere in uscita</returns>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse response = new RouteResolverResponse();
            string pathDati = context.Request.QueryString.Get(PARAMETRO_PATH_DATI);
            string pathOutput = context.Request.QueryString.Get(PARAMETRO_PATH_OUTPUT);
            // PATH_TEMPLATE is not validated like the other two parameters. A missing value leaves
            // an empty string, which is passed to LoadSpreadsheetDocument inside the try block.
            string pathTemplate = string.Empty;

            if (!String.IsNullOrEmpty(context.Request.QueryString.Get(PARAMETRO_PATH_TEMPLATE)))
            {
                pathTemplate = context.Request.QueryString.Get(PARAMETRO_PATH_TEMPLATE);
            }

            // A missing required path ends the request with 500 and a JSON-serialized message
            // before any file is read or written.
            if (string.IsNullOrEmpty(pathDati))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_DATI_MANCANTE);
                return response;
            }

            if (string.IsNullOrEmpty(pathOutput))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_OUTPUT_MANCANTE);
                return response;
            }

            try
            {
                SpreadsheetDocument spreadsheetDocument = LoadSpreadsheetDocument(pathTemplate);
                XmlDocument xmlDoc = LoadDocument(pathDati);

                XmlNode rootNode = xmlDoc.DocumentElement;
                // Rows are read from LIST/ROW relative to the document element, so the root can
                // have any name but must directly contain LIST; ROW elements found anywhere else
                // are ignored.
                XmlNodeList rows = rootNode.SelectNodes("LIST/ROW");
                XmlNode row = null;

                string tabName = string.Empty;
                int rowIndex = 0;
                int colIndex = 0;
                string valore = string.Empty;
                int tipo = TIPO_STRING;
                string formato = string.Empty;

                // Each ROW must contain TAB, RIGA, COL, VALORE, TIPO and FORMATO. If a child is
                // missing, SelectSingleNode returns null and the dereference throws. If RIGA, COL
                // or TIPO is not an integer, int.Parse throws. Either case aborts the whole export
                // before SaveTo, so no output file is produced.
                for (int i = 0; i < rows.Count; i++)
                {
                    row = rows[i];
                    tabName = row.SelectSingleNode("TAB").InnerText;
                    rowIndex = int.Parse(row.SelectSingleNode("RIGA").InnerText);
                    colIndex = int.Parse(row.SelectSingleNode("COL").InnerText);
                    valore = row.SelectSingleNode("VALORE").InnerText;
                    tipo = int.Parse(row.SelectSingleNode("TIPO").InnerText);
                    formato = row.SelectSingleNode("FORMATO").InnerText;

                    // A row naming a sheet that the template lacks is skipped without error.
                    Table currTab = FindTable(spreadsheetDocument, tabName);
                    if(currTab != null)
                    {
                        InsertCellAt(spreadsheetDocument, currTab, rowIndex, colIndex, tipo, formato, valore);
                    }
                }

                // The file is saved once, after all rows have been applied.
                spreadsheetDocument.SaveTo(pathOutput);

                response.Message = JsonConvert.SerializeObject(INFO_MSG_EXPORT_OK);
                response.Status = (int)HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                SmartAgentUtils.Instance.WriteLog("ExportOdsRouteResolver: " + ex.Message, agent.LogType);
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return response;
        }

        private XmlDocument LoadDocument(string pathDati)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(pathDati);

            return xmlDoc;
        }

        private SpreadsheetDocument LoadSpreadsheetDocument(string pathTemplate)
        {
            SpreadsheetDocument spreadsheetDocument = new SpreadsheetDocument();
            spreadsheetDocument.Load(pathTemplate);

            return spreadsheetDocument;
        }

        /// <summary>
        /// Returns the first sheet whose name equals tabName after both are upper-cased, or null if
        /// none matches. For example, TAB "foglio1" finds a sheet named "Foglio1".
        /// </summary>
        private Table FindTable(SpreadsheetDocument doc, string tabName)
        {
            for (int i = 0; i < doc.TableCollection.Count; i++)
            {
                if (doc.TableCollection[i].TableName.ToUpper().Equals(tabName.ToUpper()))
                {
                    return doc.TableCollection[i];
                }
            }

            return null;
        }

        /// <summary>
        /// RIGA and COL are 1-based. For example, RIGA 1 and COL 3 address RowCollection[0] and
        /// then CellCollection[2]. The row and cell must already exist in the template; a 0 or
        /// out-of-range index throws and fails the request.
        /// </summary>
        private void InsertCellAt(SpreadsheetDocument spreadsheetDocument, Table table, int rowIndex, int columnIndex, int tipo, string formato, string valore)
        {
            InsertRowCellAt(spreadsheetDocument, table, table.RowCollection[rowIndex - 1], columnIndex, tipo, formato, valore);
        }

        /// <summary>
        /// Text and date codes build a standard paragraph holding the raw string and mark the cell
        /// as string, so dates end up as plain text. Numeric codes mark the cell as float and store
        /// valore unchanged as its office value.
        /// </summary>
        private void InsertRowCellAt(SpreadsheetDocument spreadsheetDocument, Table table, Row row, int columnIndex, int tipo, string formato, string valore)
        {
            switch (tipo)
            {
                case TIPO_STRING:
                case TIPO_DATE:
                    Paragraph paragraph = ParagraphBuilder.CreateStandardTextParagraph(spreadsheetDocument);
                    paragraph.TextContent.Add(new SimpleText(spreadsheetDocument, valore));
                    row.CellCollection[columnIndex - 1].OfficeValueType = OfficeValueTypes.String;
                    // Only the first existing content item is removed before the new paragraph is
                    // added. A template cell holding one placeholder paragraph therefore ends up
                    // with just the new text.
                    if (row.CellCollection[columnIndex - 1].Content.Count > 0)
                        row.CellCollection[columnIndex - 1].Content.RemoveAt(0);
                    row.CellCollection[columnIndex - 1].Content.Add(paragraph);
                    break;
                case TIPO_INT:
                case TIPO_DECIMAL:
                    row.CellCollection[columnIndex - 1].OfficeValueType = OfficeValueTypes.Float;
                    row.CellCollection[columnIndex - 1].OfficeValue = valore;
                    break;
            }
        }
    }
}
