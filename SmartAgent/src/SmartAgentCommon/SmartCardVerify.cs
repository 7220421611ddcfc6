/*
 * A route resolver that verifies a source, with optional data, and hands the result to
 * SmartCardHelper.HandleResponse. Source is always required and urlCallback is required when mode
 * is 0, each failing with status 500 and a JSON-encoded message. Any exception during decoding,
 * verification or response building also yields 500 with its message.
 */
using System;
using Newtonsoft.Json;
using SmartAgentCommon;

namespace SmartAgentCommon
{
public class SmartCardVerify : SmartAgent.BaseRouteResolver
{
    
    public RouteResolverResponse CreateResponse(int mode, string source, string data, string urlCallback)
    {
        string certXml = string.Empty;
        
        RouteResolverResponse resp = new RouteResolverResponse();
        if (string.IsNullOrEmpty(source))
        {
            resp.Status  = 500;
            resp.Message = JsonConvert.SerializeObject("Parametro source mancante");

            return resp;
        }

        if (mode == 0 && string.IsNullOrEmpty(urlCallback))
        {
            resp.Status  = 500;
            resp.Message = JsonConvert.SerializeObject("Parametro url_callback mancante (obbligatorio se mode=0)");
       
            return resp;
        }

        try
        {
            // Null or empty data is passed on as null, so verification then runs on the source
            // bytes alone.
            byte[] data_in_bytes = (string.IsNullOrEmpty(data) || data == null) ? null: SmartCardHelper.GetStream(mode, data);
            byte[] source_in_bytes = SmartCardHelper.GetStream(mode, source);
            byte[] result = PKNETUtils.verify(data_in_bytes, source_in_bytes);
       
            // HandleResponse's object replaces resp; if it throws, the catch writes 500 onto the
            // earlier resp instead.
            resp = SmartCardHelper.HandleResponse(mode, source, result, urlCallback);
        }
        catch (Exception ex)
        {
            resp.Status = 500;
            resp.Message = JsonConvert.SerializeObject(ex.Message);
        }
        return resp;
    }
}
}
