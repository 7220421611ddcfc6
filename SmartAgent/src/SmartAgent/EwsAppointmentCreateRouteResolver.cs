/*
 * Handles an HTTP request that creates an Exchange calendar appointment through EWS from
 * query-string values. SendResponse checks the parameters one at a time and returns at the first
 * failure with status 500 and the JSON-serialized error text, so each request reports at most one
 * error. Once every check passes, it builds an ExchangeService through ExchangeServiceFactory,
 * fills an Appointment, saves it without sending invitations, and answers 200 with the serialized
 * item id. Any exception raised while connecting, saving or reading back becomes status 500
 * carrying the exception message.
 */
using System;
using System.Net;

using System.Globalization;
using Microsoft.Exchange.WebServices.Data;

using SmartAgentCommon;
using SmartAgentCommonCore;
using MSExchange;

using Newtonsoft.Json;
using System.Collections.Specialized;

namespace SmartAgent
{
  public class EwsAppointmentCreateRouteResolver : BaseRouteResolver, IRouteResolver
  {
    #region costanti

    // Mappatura dei parametri

    private const string PARAMETRO_SERVER_VERSION = "version";    
    /// <summary>
    /// These are the query-string keys looked up in the collection from
    /// RouteHelper.ParseQueryString. Version, server, username, password, domain, subject, start
    /// and end must be non-empty; the others may be left out.
    /// </summary>
    private const string PARAMETRO_SERVER_URL = "server";
    private const string PARAMETRO_USERNAME = "username";
    private const string PARAMETRO_PASSWORD = "password";
    private const string PARAMETRO_DOMAIN = "domain";
    private const string PARAMETRO_SUBJECT = "subject";
    private const string PARAMETRO_START = "start";
    private const string PARAMETRO_END = "end";
    private const string PARAMETRO_BODY = "body";
    private const string PARAMETRO_CATEGORIES = "categories";
    private const string PARAMETRO_IMPORTANCE = "importance";
    private const string PARAMETRO_LOCATION = "location";
    private const string PARAMETRO_ALLDAY = "allday";
    private const string PARAMETRO_CALENDAR = "calendar";

    // Messaggi errore

    private const string ERR_MSG_PARAMETRO_SERVER_VERSION_MANCANTE = "Parametro SERVERVERSION mancante";
    /// <summary>
    /// Each message goes through JsonConvert.SerializeObject before it is sent, so the client
    /// receives it as a quoted JSON string.
    /// </summary>
    private const string ERR_MSG_PARAMETRO_SERVER_VERSION_ERRATO = "Parametro SERVERVERSION errato";    
    private const string ERR_MSG_PARAMETRO_SERVER_URL_MANCANTE = "Parametro SERVERURL mancante";
    private const string ERR_MSG_PARAMETRO_USERNAME_MANCANTE = "Parametro USERNAME mancante";
    private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro PASSWORD mancante";
    private const string ERR_MSG_PARAMETRO_DOMAIN_MANCANTE = "Parametro DOMAIN mancante";
    private const string ERR_MSG_PARAMETRO_SUBJECT_MANCANTE = "Parametro SUBJECT mancante";
    private const string ERR_MSG_PARAMETRO_START_MANCANTE = "Parametro START mancante";
    private const string ERR_MSG_PARAMETRO_START_ERRATO = "Parametro START errato";
    private const string ERR_MSG_PARAMETRO_END_MANCANTE = "Parametro END mancante";
    private const string ERR_MSG_PARAMETRO_END_ERRATO = "Parametro END errato";
    private const string ERR_MSG_PARAMETRO_ALLDAY_ERRATO = "Parametro ALLDAY errato";
    private const string ERR_MSG_PARAMETRO_IMPORTANCE_ERRATO = "Parametro IMPORTANCE errato";
    #endregion
    
    public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
    {
      string msg = String.Empty;
      RouteResolverResponse response = new RouteResolverResponse();

      // Formato per il parsing del start/end
      CultureInfo culture = CultureInfo.InvariantCulture;

      NameValueCollection parameters = RouteHelper.ParseQueryString(context);

      // [Required]
      ExchangeVersion xchgVersion;
      string serverUrl = parameters.Get(PARAMETRO_SERVER_URL);
      string username = parameters.Get(PARAMETRO_USERNAME);
      string password = parameters.Get(PARAMETRO_PASSWORD);
      string domain = parameters.Get(PARAMETRO_DOMAIN);
      string subject = parameters.Get(PARAMETRO_SUBJECT);
      // [Optional] 
      string body = parameters.Get(PARAMETRO_BODY) != null ? parameters.Get(PARAMETRO_BODY) : "";
      // [Optional] 
      string categories = parameters.Get(PARAMETRO_CATEGORIES) != null ? parameters.Get(PARAMETRO_CATEGORIES) : "";
      // [Optional] 
      Importance importance = Importance.Normal;
      // [Optional] 
      string location = parameters.Get(PARAMETRO_LOCATION) != null ? parameters.Get(PARAMETRO_LOCATION) : "";
      
      // [Required]
      DateTime startDate, endDate;
      // [Required]
      string calendarId = parameters.Get(PARAMETRO_CALENDAR);

      // Default
      bool alldayvalue = false;

      // Checks run in a fixed order: version, server, username, password, domain, subject, start,
      // end, then the formats of start, end, importance and allday. When several values are wrong,
      // only the first in this order is reported.
      if (String.IsNullOrEmpty(parameters.Get(PARAMETRO_SERVER_VERSION)))
      {
          response.Status = 500;
          response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_VERSION_MANCANTE);

          return response;
      }

      // Try parse server version
      try
      {
          // Matching ignores case, so an ExchangeVersion member name in any mix of upper and lower
          // case is accepted. A name matching no member throws ArgumentException and is reported
          // as a wrong version.
          xchgVersion = (ExchangeVersion)Enum.Parse(typeof(ExchangeVersion), parameters.Get(PARAMETRO_SERVER_VERSION), true);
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

      else if (String.IsNullOrEmpty(password))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);

        return response;
      }

      else if (String.IsNullOrEmpty(domain))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_DOMAIN_MANCANTE);

        return response;
      }      

      else if (String.IsNullOrEmpty(subject))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SUBJECT_MANCANTE);

        return response;
      }

      // Parameter start
      else if (String.IsNullOrEmpty(parameters.Get(PARAMETRO_START)))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_START_MANCANTE);

        return response;
      }

      // Parameter end
      else if (String.IsNullOrEmpty(parameters.Get(PARAMETRO_END)))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_END_MANCANTE);

        return response;
      }

      // Try parse start
      try
      {
        // The text must match "yyyyMMdd HH:mm" exactly: eight date digits, one space, then a
        // 24-hour hour and minutes. A value with seconds or without the space throws
        // FormatException. The result has DateTimeKind.Unspecified, and start is not compared
        // against end.
        startDate = DateTime.ParseExact(parameters.Get(PARAMETRO_START), "yyyyMMdd HH:mm", culture);
      }
      catch (FormatException)
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_START_ERRATO);

        return response;
      }
      // Try parse end
      try
      {
        endDate = DateTime.ParseExact(parameters.Get(PARAMETRO_END), "yyyyMMdd HH:mm", culture);
      }
      catch (FormatException)
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_END_ERRATO);

        return response;
      }

      // Try parse Importance
      try
      {
        // Importance stays Normal when the key is absent. When it is present, it is matched
        // case-insensitively against the Importance member names.
        if (parameters.Get(PARAMETRO_IMPORTANCE) != null)
          importance = (Importance)Enum.Parse(typeof(Importance), parameters.Get(PARAMETRO_IMPORTANCE), true);
      }
      catch (ArgumentException)
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_IMPORTANCE_ERRATO);

        return response;
      }

      // Try parse allday
      try
      {
        // Boolean.Parse accepts only true or false, ignoring case and surrounding white space. A
        // value such as 1 or yes throws FormatException and produces the allday error.
        if (parameters.Get(PARAMETRO_ALLDAY) != null)
          alldayvalue = Boolean.Parse(parameters.Get(PARAMETRO_ALLDAY));
      }
      catch (FormatException)
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ALLDAY_ERRATO);

        return response;
      }
      
      

      try
      {
        // Create new service
        Uri uri = new Uri(serverUrl);
        NetworkCredential credentials = new NetworkCredential(username, password, domain);
        ExchangeService service = ExchangeServiceFactory.CreateExchangeService(xchgVersion, uri, credentials);

        // Create appointment
        Appointment app = new Appointment(service);
        app.Subject = subject;
        app.IsAllDayEvent = alldayvalue;

        // For all-day events the times are dropped and the end moves to the following midnight, so
        // the end day is included. For example, start 10:00 on day D and end 09:00 on day D+2
        // become D 00:00 to D+3 00:00, which is three whole days.
        if (alldayvalue)
        {
            app.Start = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
            app.End = new DateTime(endDate.Year, endDate.Month, endDate.Day, 0, 0, 0);
            app.End = app.End.AddDays(1);
        }
        else
        {
            app.Start = startDate;
            app.End = endDate;
        }

        
        app.Body = new MessageBody(body);
        // The categories value is added as one category string and is not split into several.
        app.Categories.Add(categories);
        app.Importance = importance;        
        app.Location = location;

        // Save
        if (String.IsNullOrEmpty(calendarId))
          app.Save(SendInvitationsMode.SendToNone);
        else
          app.Save(new FolderId(calendarId), SendInvitationsMode.SendToNone);

        // The item is saved to the default calendar when calendar is empty, otherwise to the
        // folder whose id is the raw calendar value, and no invitations are sent. It is then bound
        // again by its id, loading only the subject. If this read fails, the exception gives
        // status 500 even though the appointment is already saved.
        Item result = Item.Bind(service, app.Id, new PropertySet(ItemSchema.Subject));

        response.Status = 200;
        // The body is the Json.NET serialization of the new item's ItemId object, not a bare
        // string.
        response.Message = JsonConvert.SerializeObject(app.Id);
      }
      catch (Exception ex)
      {
        // Se non riesco ad eseguire le operazioni ritorno uno status code 500.
        Console.WriteLine("*** ERRORE: " + ex.Message);
        // The client receives the exception message as the JSON string, and no appointment id is
        // returned in this case.
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ex.Message);
      }

      return response;
    } // SendResponse()
  } // EwsAppointmentCreateRouteResolver()
} // SmartAgent
