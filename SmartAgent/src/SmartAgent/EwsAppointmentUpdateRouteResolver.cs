/*
 * Updates one existing Exchange calendar appointment over EWS from the request's query string and
 * returns a status code plus a JSON message. SendResponse first checks the connection parameters
 * and the item id in a fixed order, stopping at the first failure with status 500 and a
 * JSON-encoded error text. It then binds the appointment, applies only the optional fields that
 * were sent, saves with overwrite and reads the item back. A malformed optional value returns 500
 * before the save, so none of the edits made to the bound appointment reach the server.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using MSExchange;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;

namespace SmartAgent
{
    /// <summary>
    /// Route handler for appointment updates; it keeps no state between calls, so each request
    /// builds its own Exchange service.
    /// </summary>
    public class EwsAppointmentUpdateRouteResolver : BaseRouteResolver, IRouteResolver
    {
        #region Const

        /// <summary>
        /// Query-string keys; only version, server, username, password, domain and id are required,
        /// and the rest are optional edits.
        /// </summary>
        private const string PARAMETRO_SERVER_VERSION       = "version";
        private const string PARAMETRO_SERVER_URL           = "server";
        private const string PARAMETRO_USERNAME             = "username";
        private const string PARAMETRO_PASSWORD             = "password";
        private const string PARAMETRO_DOMAIN               = "domain";
        private const string PARAMETRO_ID                   = "id";
        private const string PARAMETRO_SUBJECT              = "subject";
        private const string PARAMETRO_START                = "start";
        private const string PARAMETRO_END                  = "end";
        private const string PARAMETRO_BODY                 = "body";
        private const string PARAMETRO_CATEGORIES           = "categories";
        private const string PARAMETRO_IMPORTANCE           = "importance";
        private const string PARAMETRO_LOCATION             = "location";
        private const string PARAMETRO_ALLDAY               = "allday";

        /// <summary>
        /// Error texts, each passed through JsonConvert so the response message is a quoted JSON
        /// string, always paired with status 500.
        /// </summary>
        private const string ERR_MSG_PARAMETRO_SERVER_VERSION_MANCANTE      = "Parametro SERVERVERSION mancante";
        private const string ERR_MSG_PARAMETRO_SERVER_VERSION_ERRATO        = "Parametro SERVERVERSION errato";
        private const string ERR_MSG_PARAMETRO_SERVER_URL_MANCANTE          = "Parametro SERVERURL mancante";
        private const string ERR_MSG_PARAMETRO_USERNAME_MANCANTE            = "Parametro USERNAME mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE            = "Parametro PASSWORD mancante";
        private const string ERR_MSG_PARAMETRO_DOMAIN_MANCANTE              = "Parametro DOMAIN mancante";
        private const string ERR_MSG_PARAMETRO_ID_MANCANTE                  = "Parametro ID mancante";
        private const string ERR_MSG_PARAMETRO_ID_ERRATO                    = "Parametro ID errato";
        private const string ERR_MSG_PARAMETRO_SUBJECT_MANCANTE             = "Parametro SUBJECT mancante";
        private const string ERR_MSG_PARAMETRO_START_MANCANTE               = "Parametro START mancante";
        private const string ERR_MSG_PARAMETRO_START_ERRATO                 = "Parametro START errato";
        private const string ERR_MSG_PARAMETRO_END_MANCANTE                 = "Parametro END mancante";
        private const string ERR_MSG_PARAMETRO_END_ERRATO                   = "Parametro END errato";
        private const string ERR_MSG_PARAMETRO_ALLDAY_ERRATO                = "Parametro ALLDAY errato";
        private const string ERR_MSG_PARAMETRO_IMPORTANCE_ERRATO            = "Parametro IMPORTANCE errato";

        #endregion

        /// <summary>
        /// Returns status 200 with the appointment id as JSON on success, or 500 with either one of
        /// the fixed error texts or the exception message.
        /// </summary>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string sLog = string.Empty;
            RouteResolverResponse response = new RouteResolverResponse();

            CultureInfo enUS = System.Globalization.CultureInfo.InvariantCulture;
            // All later lookups, including the optional fields read inside the try block, come
            // from this one parsed collection.
            NameValueCollection parameters = RouteHelper.ParseQueryString(context);
            ExchangeVersion exchangeVersion;

            string serverUrl = parameters.Get(PARAMETRO_SERVER_URL);
            string username = parameters.Get(PARAMETRO_USERNAME);
            string password = parameters.Get(PARAMETRO_PASSWORD);
            string domain = parameters.Get(PARAMETRO_DOMAIN);
            string id = parameters.Get(PARAMETRO_ID);

            #region Controlli parametri

            // Checks run in this order, so a request missing several values reports only the first
            // one, starting with the version.
            if (String.IsNullOrEmpty(parameters.Get(PARAMETRO_SERVER_VERSION)))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_VERSION_MANCANTE);
                return response;
            }
            try
            {
                // The match ignores case, so "exchange2010_sp2" selects Exchange2010_SP2; a name
                // that matches no member throws ArgumentException and gets the ERRATO message.
                exchangeVersion = (ExchangeVersion)Enum.Parse(typeof(ExchangeVersion), parameters.Get(PARAMETRO_SERVER_VERSION), true);
            }
            catch (ArgumentException)
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_VERSION_ERRATO);
                return response;
            }
            
            if (String.IsNullOrEmpty(serverUrl))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_URL_MANCANTE);
                return response;
            }
            
            if (String.IsNullOrEmpty(username))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USERNAME_MANCANTE);
                return response;
            }
            
            if (String.IsNullOrEmpty(password))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return response;
            }
            
            if (String.IsNullOrEmpty(domain))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_DOMAIN_MANCANTE);
                return response;
            }

            // The id is only checked for presence here; an id the server rejects surfaces later as
            // an exception from Appointment.Bind.
            if (String.IsNullOrEmpty(id))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ID_MANCANTE);
                return response;
            }

            #endregion

            try
            {
                // Inizializza il servizio Exchange
                Uri exchangeURL = new Uri(serverUrl);
                // A malformed server value makes the Uri constructor throw, and that lands in the
                // general catch with the exception text rather than a fixed message.
                NetworkCredential credentials = new NetworkCredential(username, password, domain);
                ExchangeService service = ExchangeServiceFactory.CreateExchangeService(exchangeVersion, exchangeURL, credentials);

                // Loads the stored appointment, so every field the request leaves out keeps its
                // current server value.
                Appointment appointment = Appointment.Bind(service, new ItemId(id));

                string subject = parameters.Get(PARAMETRO_SUBJECT);
                string body = parameters.Get(PARAMETRO_BODY);
                string categories = parameters.Get(PARAMETRO_CATEGORIES);
                string location = parameters.Get(PARAMETRO_LOCATION);
                Importance importance;
                // Starting from the stored times lets the all-day step below work on existing
                // times when start or end is not sent.
                DateTime start = appointment.Start;
                DateTime end = appointment.End;

                // An empty subject is treated like a missing one, unlike body, categories and
                // location, where an empty value is still written.
                if (subject != null && !String.Empty.Equals(subject))
                    appointment.Subject = subject;

                if (body != null)
                    appointment.Body = new MessageBody(body);

                // The whole parameter value becomes a single category: "Red,Blue" is stored as one
                // category named "Red,Blue", replacing all existing ones.
                if (categories != null)
                {
                    appointment.Categories.Clear();
                    appointment.Categories.Add(categories);
                }
                try
                {
                    if (parameters.Get(PARAMETRO_IMPORTANCE) != null)
                    {
                        // Case-insensitive parse against the EWS Importance names, so "high"
                        // becomes High; any other text returns the IMPORTANCE error before the
                        // save.
                        importance = (Importance)Enum.Parse(typeof(Importance), parameters.Get(PARAMETRO_IMPORTANCE), true);
                        appointment.Importance = importance;
                    }
                }
                catch (ArgumentException)
                {
                    response.Status = 500;
                    response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_IMPORTANCE_ERRATO);
                    return response;
                }

                if (location != null)
                    appointment.Location = location;

                try
                {
                    if (parameters.Get(PARAMETRO_START) != null)
                    {
                        // Expects eight digits of year, month and day, a space, then 24-hour hours
                        // and minutes, read with the invariant culture; an empty or differently
                        // shaped value throws FormatException and returns the START error.
                        start = DateTime.ParseExact(parameters.Get(PARAMETRO_START), "yyyyMMdd HH:mm", enUS);
                        appointment.Start = start;
                    }
                }
                catch (FormatException)
                {
                    response.Status = 500;
                    response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_START_ERRATO);
                    return response;
                }
                try
                {
                    if (parameters.Get(PARAMETRO_END) != null)
                    {
                        // Same format and rules as start; the order of start and end is not
                        // checked here.
                        end = DateTime.ParseExact(parameters.Get(PARAMETRO_END), "yyyyMMdd HH:mm", enUS);
                        appointment.End = end;
                    }
                }
                catch (FormatException)
                {
                    response.Status = 500;
                    response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_END_ERRATO);
                    return response;
                }
                
                try
                {
                    if (parameters.Get(PARAMETRO_ALLDAY) != null)
                    {
                        // bool.Parse accepts only "true" or "false" in any letter case; a value
                        // such as "1" throws FormatException and returns the ALLDAY error.
                        bool allDay = bool.Parse(parameters.Get(PARAMETRO_ALLDAY));
                        appointment.IsAllDayEvent = allDay;

                        if (allDay)
                        {
                            // Both ends are cut to midnight and the end is moved one day on, so
                            // start 14:30 and end 16:00 on one day become midnight to midnight of
                            // the next day, a 24-hour event; an end already at 00:00 of the
                            // following day becomes two days later.
                            appointment.Start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                            appointment.End = new DateTime(end.Year, end.Month, end.Day, 0, 0, 0);
                            appointment.End = appointment.End.AddDays(1);
                        }
                        else
                        {
                            // Writes back the parsed values, or the stored ones when start or end
                            // was absent, so clearing the all-day flag keeps those times.
                            appointment.Start = start;
                            appointment.End = end;
                        }
                    }
                }
                catch (FormatException)
                {
                    response.Status = 500;
                    response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ALLDAY_ERRATO);
                    return response;
                }

                // Save the appointment
                appointment.Update(ConflictResolutionMode.AlwaysOverwrite);

                // Verify that update was successful
                Item item = Item.Bind(service, appointment.Id,
                                      new PropertySet(ItemSchema.Subject)
                                      );

                response.Status = 200;
                // The ItemId is serialized as a JSON object, not as a bare id string.
                response.Message = JsonConvert.SerializeObject(appointment.Id);
            }
            catch (Exception ex)
            {
                // Any exception from the Exchange calls lands here; its message is printed to the
                // console and also sent to the caller.
                Console.WriteLine("*** ERRORE: " + ex.Message);

                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }
            return response;
        }
    }
}
