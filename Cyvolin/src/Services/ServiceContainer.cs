using JalteTo.Mobile.Core.Exceptions;
using System;
using System.Collections.Generic;

namespace Cyvolin.Services
{
    /// <summary>
    /// Holds the services the platform project supplies (such as IDeviceInstallationService),
    /// registered by the platform at start-up.
    /// </summary>
    public static class ServiceContainer
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static void Register<T>(T service) where T : class
        {
            try
            {
                lock (_services)
                    _services[typeof(T)] = service;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Throws when the platform has not registered the service.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            try
            {
                lock (_services)
                    return _services.TryGetValue(typeof(T), out object service)
                        ? (T)service
                        : throw new KeyNotFoundException($"No service registered for {typeof(T).FullName}");
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
