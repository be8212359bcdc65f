/*
 * Exposes the current request's HttpContext as a static property, read from an
 * IHttpContextAccessor resolved once when the class is first used; every use is flagged by the
 * Obsolete attribute.
 */
using System;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;

namespace Braverio.SeoManager
{
    internal static class HttpContextHelper
    {
        private const string Message = "Prefer accessing HttpContext via injection";

        private static readonly IHttpContextAccessor HttpContextAccessor = ServiceLocator.Current.GetInstance<IHttpContextAccessor>();

        [Obsolete(Message, DiagnosticId = "HttpContextCurrent", UrlFormat = "https://docs.microsoft.com/en-us/aspnet/core/fundamentals/http-context")]
        public static HttpContext Current => HttpContextAccessor.HttpContext;
    }
}
