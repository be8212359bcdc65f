/*
 * Lets ASP.NET MVC resolve services through one StructureMap container, which is passed in at
 * construction and shared by every lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using StructureMap;
namespace Braverio.SeoManager.Initialization
{
	public class StructureMapDependencyResolver : IDependencyResolver
	{
		private readonly IContainer _container;
		public StructureMapDependencyResolver(IContainer container)
		{
			_container = container;
		}
		public object GetService(Type serviceType)
		{
			// Interface and abstract types go through TryGetInstance, which returns null when
			// nothing is registered, so MVC can fall back to its own defaults. Concrete types are
			// built by GetInstance.
			if (serviceType.IsInterface || serviceType.IsAbstract)
			{
				return GetInterfaceService(serviceType);
			}
			return GetConcreteService(serviceType);
		}
		public IEnumerable<object> GetServices(Type serviceType)
		{
			return _container.GetAllInstances(serviceType).Cast<object>();
		}
		private object GetConcreteService(Type serviceType)
		{
			return _container.GetInstance(serviceType);
		}
		private object GetInterfaceService(Type serviceType)
		{
			return _container.TryGetInstance(serviceType);
		}
	}
}
