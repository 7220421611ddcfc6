/*
 * An abstract route resolver that extracts signer information from a source and optional data. A
 * missing source gives status 500 at once; otherwise both are decoded by SmartCardHelper.GetStream
 * according to mode and passed to PKNETUtils. Any exception becomes status 500 carrying its
 * message.
 */
using System;
using Newtonsoft.Json;
using SmartAgentCommon;

namespace SmartAgentCommon
{
public abstract class SmartCardSignersInfo :  SmartAgent.BaseRouteResolver
{
    public RouteResolverResponse CreateResponse(int mode, string source, string data)
    {
        string certXml = string.Empty;

        RouteResolverResponse resp = new RouteResolverResponse();
        if (string.IsNullOrEmpty(source))
        {
            resp.Status = 500;
            resp.Message = JsonConvert.SerializeObject("Parametro source mancante");

            return resp;
        }

        try
        {
            // Only an exactly empty data string becomes null; a null data value still goes to
            // GetStream.
            byte[] data_in_bytes = string.Empty.Equals(data) ? null: SmartCardHelper.GetStream(mode, data);
            byte[] source_in_bytes = SmartCardHelper.GetStream(mode, source);
            string signers = PKNETUtils.extractSignersInfoXml(data_in_bytes, source_in_bytes);

            resp.Status = 200;
            // The XML is serialized as a JSON string, so Message holds it quoted and escaped.
            resp.Message = JsonConvert.SerializeObject(signers);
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
