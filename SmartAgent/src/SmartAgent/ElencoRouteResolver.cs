/*
 * Returns a JSON array of the paths of files in a requested folder that match a search pattern,
 * with status 200.
 */
using SmartAgentCommon;
using SmartAgentCommonCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace SmartAgent
{
    public class ElencoRouteResolver : BaseRouteResolver, IRouteResolver
    {
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string folder = context.Request.QueryString.Get("folder");
            string filter = context.Request.QueryString.Get("filter");
            // Only the top directory is searched, and the filter is a wildcard pattern such as
            // "*.txt". A missing folder or filter parameter arrives as null, and the call throws.
            List<String> dirs = new List<String>(Directory.EnumerateFiles(folder, filter));
            var responseObject = new RouteResolverResponse();
            responseObject.Status = 200;
            responseObject.Message = JsonConvert.SerializeObject(dirs);
            return responseObject;
        }

    }

}
