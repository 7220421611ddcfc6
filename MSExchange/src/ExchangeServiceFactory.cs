/*
 * Builds EWS ExchangeService clients through three chained overloads: the base one sets version,
 * URL and default credentials, the next replaces those credentials, and the last adds a web proxy.
 * Every call also replaces the process-wide certificate validation callback.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using Microsoft.Exchange.WebServices.Data;

namespace MSExchange
{
    public class ExchangeServiceFactory
    {
        public static ExchangeService CreateExchangeService(ExchangeVersion version, Uri uri)
        {
            // The ServicePointManager callback is global, so every HTTPS connection in the process
            // accepts only certificates with no policy errors once this runs.
            ServicePointManager.ServerCertificateValidationCallback = delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };

            return new ExchangeService(version)
            {
                Url = uri,
                UseDefaultCredentials = true
            };
        }

        public static ExchangeService CreateExchangeService(ExchangeVersion version, Uri uri, NetworkCredential credential)
        {
            ExchangeService exchangeService = CreateExchangeService(version, uri);
            exchangeService.Credentials = credential;
            return exchangeService;
        }

        public static ExchangeService CreateExchangeService(ExchangeVersion version, Uri uri, NetworkCredential credential, WebProxy proxy, NetworkCredential proxyCredential)
        {
            ExchangeService service = CreateExchangeService(version, uri, credential);

            // The proxy must not be null here; with no proxy credential given, it falls back to
            // the current user's default credentials.
            if (proxyCredential != null)
            {
                proxy.Credentials = proxyCredential;
            }
            else
            {
                proxy.UseDefaultCredentials = true;
            }

            service.WebProxy = proxy;

            return service;
        }
    }
}
