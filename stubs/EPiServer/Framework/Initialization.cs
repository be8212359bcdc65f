// Stand-in for the EPiServer CMS 12 initialization engine (EPiServer.Framework): finds the modules in
// the add-on assemblies, orders them by [ModuleDependency], configures the container, then initializes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;

namespace EPiServer.Framework
{
    public interface IInitializableModule
    {
        void Initialize(InitializationEngine context);
        void Uninitialize(InitializationEngine context);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InitializableModuleAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : InitializableModuleAttribute
    {
        public ModuleDependencyAttribute(params Type[] dependencies) { Dependencies = dependencies; }
        public Type[] Dependencies { get; }
    }

    public static class Validator
    {
        public static void ThrowIfNull(string name, object value)
        {
            if (value == null) throw new ArgumentNullException(name);
        }
    }
}

namespace EPiServer.Framework.Initialization
{
    public class ServiceLocationHelper
    {
        public IServiceLocator Advanced => ServiceLocator.Current;
    }

    public class InitializationEngine
    {
        private readonly List<IInitializableModule> _modules;

        public InitializationEngine(IEnumerable<Assembly> assemblies)
        {
            Assemblies = assemblies.ToList();
            var types = Assemblies.SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IInitializableModule).IsAssignableFrom(t)
                            && t.IsDefined(typeof(InitializableModuleAttribute), true))
                .ToList();
            _modules = Order(types).Select(t => (IInitializableModule)Activator.CreateInstance(t)).ToList();
        }

        public IReadOnlyList<Assembly> Assemblies { get; }
        public IEnumerable<IInitializableModule> Modules => _modules;
        public ServiceLocationHelper Locate { get; } = new ServiceLocationHelper();

        private static IEnumerable<Type> Order(List<Type> types)
        {
            var done = new List<Type>();
            void Visit(Type t, HashSet<Type> path)
            {
                // Dependencies on types that are not add-on modules are skipped here and order
                // nothing. The CMS also runs its own modules and orders the add-ons after them.
                if (done.Contains(t) || !types.Contains(t)) return;
                if (!path.Add(t)) throw new InvalidOperationException("Circular module dependency at " + t.FullName);
                foreach (var d in t.GetCustomAttributes<ModuleDependencyAttribute>(true).SelectMany(a => a.Dependencies))
                    Visit(d, path);
                path.Remove(t);
                done.Add(t);
            }
            foreach (var t in types.OrderBy(t => t.FullName, StringComparer.Ordinal)) Visit(t, new HashSet<Type>());
            return done;
        }

        public void ConfigureContainer(Microsoft.Extensions.DependencyInjection.IServiceCollection services)
        {
            var context = new ServiceConfigurationContext(services);
            foreach (var m in _modules.OfType<IConfigurableModule>()) m.ConfigureContainer(context);
            context.RaiseConfigurationComplete();
        }

        public void Initialize()
        {
            foreach (var m in _modules) m.Initialize(this);
        }

        public void Uninitialize()
        {
            foreach (var m in Enumerable.Reverse(_modules)) m.Uninitialize(this);
        }
    }
}
