// Stand-in for the Unity.WebApi package (UnityDependencyResolver), written here because no
// package registry reachable from this project serves Unity.WebApi. Only what the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Dependencies;
using Unity;

namespace Unity.WebApi
{
    /// <summary>
    /// Web API dependency resolver backed by a Unity container. Each request scope
    /// (BeginScope) gets its own child container, disposed when the request ends.
    /// </summary>
    public class UnityDependencyResolver : IDependencyResolver
    {
        private readonly IUnityContainer _container;

        public UnityDependencyResolver(IUnityContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public object GetService(Type serviceType)
        {
            // Web API probes for many optional services and expects null for those not
            // provided. Abstract types are only resolved when registered; concrete classes
            // (controllers) are built by Unity even though they are not registered.
            if (!IsRegistered(serviceType) && (serviceType.IsInterface || serviceType.IsAbstract))
                return null;
            try
            {
                return _container.Resolve(serviceType, null);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            try
            {
                return _container.ResolveAll(serviceType).ToList();
            }
            catch (ResolutionFailedException)
            {
                return Enumerable.Empty<object>();
            }
        }

        public IDependencyScope BeginScope()
        {
            return new UnityDependencyResolver(_container.CreateChildContainer());
        }

        public void Dispose()
        {
            _container.Dispose();
        }

        private bool IsRegistered(Type type)
        {
            return _container.IsRegistered(type, null)
                || (type.IsGenericType && _container.IsRegistered(type.GetGenericTypeDefinition(), null));
        }
    }
}
