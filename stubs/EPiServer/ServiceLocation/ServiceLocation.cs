// Stand-in for the EPiServer CMS 12 service location API (EPiServer.ServiceLocation), over the
// application's Microsoft.Extensions.DependencyInjection container.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.ServiceLocation
{
    public enum ServiceInstanceScope { Transient, Singleton, Scoped }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ServiceConfigurationAttribute : Attribute
    {
        public ServiceConfigurationAttribute() { }
        public ServiceConfigurationAttribute(Type serviceType) { ServiceType = serviceType; }
        public Type ServiceType { get; set; }
        public ServiceInstanceScope Lifecycle { get; set; }
    }

    public interface IServiceLocator
    {
        TService GetInstance<TService>();
        object GetInstance(Type serviceType);
        IEnumerable<TService> GetAllInstances<TService>();
        bool TryGetExistingInstance<TService>(out TService instance);
    }

    /// <summary>Resolves from the current request's services when there is a request, else from the root.</summary>
    internal class ServiceProviderLocator : IServiceLocator
    {
        private readonly IServiceProvider _root;
        public ServiceProviderLocator(IServiceProvider root) { _root = root; }

        private IServiceProvider Provider =>
            _root.GetService<IHttpContextAccessor>()?.HttpContext?.RequestServices ?? _root;

        public TService GetInstance<TService>() => (TService)GetInstance(typeof(TService));

        public object GetInstance(Type serviceType) =>
            Provider.GetService(serviceType) ?? throw new ActivationException("No service registered for " + serviceType.FullName);

        public IEnumerable<TService> GetAllInstances<TService>() => Provider.GetServices<TService>();

        public bool TryGetExistingInstance<TService>(out TService instance)
        {
            instance = Provider.GetService<TService>();
            return instance != null;
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    public static class ServiceLocator
    {
        private static IServiceLocator _current;
        public static IServiceLocator Current => _current ?? throw new InvalidOperationException("The service locator is not set up yet.");
        public static void SetServiceProvider(IServiceProvider provider) { _current = new ServiceProviderLocator(provider); }
    }

    public struct Injected<T> where T : class
    {
        private T _service;
        public T Service { get => _service ?? ServiceLocator.Current.GetInstance<T>(); set => _service = value; }
    }

    public class ServiceConfigurationEventArgs : EventArgs
    {
        public ServiceConfigurationEventArgs(IServiceCollection services) { Services = services; }
        public IServiceCollection Services { get; }
    }

    public class ServiceConfigurationContext
    {
        public ServiceConfigurationContext(IServiceCollection services) { Services = services; }
        public IServiceCollection Services { get; }
        public event EventHandler<ServiceConfigurationEventArgs> ConfigurationComplete;
        internal void RaiseConfigurationComplete() => ConfigurationComplete?.Invoke(this, new ServiceConfigurationEventArgs(Services));
    }

    public interface IConfigurableModule : EPiServer.Framework.IInitializableModule
    {
        void ConfigureContainer(ServiceConfigurationContext context);
    }

    /// <summary>Marker module: the host's container set-up.</summary>
    public class ServiceContainerInitialization { }
}
