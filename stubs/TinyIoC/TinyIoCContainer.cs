// Stands in for the TinyIoC package (not served by NuGet): the container members the app calls
// (Register, AsSingleton, Resolve, Unregister) with constructor injection.
// The option enums stay in JalteTo.Mobile.Core (src/TinyIoC/TinyIoC.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    public sealed class TinyIoCContainer
    {
        private readonly Dictionary<Type, RegisterOptions> _registrations = new Dictionary<Type, RegisterOptions>();
        private readonly object _lock = new object();

        /// <summary>
        /// An interface or abstract registration is a singleton by default, a concrete one gives a
        /// new instance on each Resolve.
        /// </summary>
        public RegisterOptions Register(Type registerType) => Register(registerType, registerType);

        public RegisterOptions Register<RegisterType>() where RegisterType : class
            => Register(typeof(RegisterType), typeof(RegisterType));

        public RegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
            => Register(typeof(RegisterType), typeof(RegisterImplementation));

        private RegisterOptions Register(Type registerType, Type implementationType)
        {
            var options = new RegisterOptions(implementationType, registerType.IsInterface || registerType.IsAbstract);
            lock (_lock)
                _registrations[registerType] = options;
            return options;
        }

        public bool Unregister(Type registerType)
        {
            lock (_lock)
                return _registrations.Remove(registerType);
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class
            => (ResolveType)Resolve(typeof(ResolveType));

        public object Resolve(Type resolveType) => Resolve(resolveType, new HashSet<Type>());

        private object Resolve(Type resolveType, HashSet<Type> resolving)
        {
            RegisterOptions options;
            lock (_lock)
                _registrations.TryGetValue(resolveType, out options);

            if (options == null)
            {
                // Concrete classes that were never registered are still built.
                if (resolveType.IsInterface || resolveType.IsAbstract)
                    throw new TinyIoCResolutionException(resolveType);
                return Construct(resolveType, resolving);
            }

            if (!options.Singleton)
                return Construct(options.ImplementationType, resolving);

            lock (options)
            {
                if (options.Instance == null)
                    options.Instance = Construct(options.ImplementationType, resolving);
                return options.Instance;
            }
        }

        /// <summary>
        /// This checks one level only: any class that is not abstract, not a value type and has a
        /// public constructor counts as resolvable, without looking at that constructor's own
        /// parameters. Construct may then pick a greedier constructor whose parameter later fails
        /// to build and throws. TinyIoC itself checks parameters recursively and falls back to a
        /// smaller constructor.
        /// </summary>
        private bool CanResolve(Type type)
        {
            lock (_lock)
                if (_registrations.ContainsKey(type))
                    return true;
            return !type.IsInterface && !type.IsAbstract && !type.IsPrimitive && type != typeof(string)
                && !type.IsValueType && type.GetConstructors().Length > 0;
        }

        private object Construct(Type type, HashSet<Type> resolving)
        {
            if (!resolving.Add(type))
                throw new TinyIoCResolutionException(type);
            try
            {
                // The greediest public constructor whose parameters can all be resolved.
                var ctor = type.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
                if (ctor == null)
                    throw new TinyIoCResolutionException(type);

                var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType, resolving)).ToArray();
                try
                {
                    return ctor.Invoke(args);
                }
                catch (TargetInvocationException ex)
                {
                    throw new TinyIoCResolutionException(type, ex.InnerException);
                }
            }
            finally
            {
                resolving.Remove(type);
            }
        }

        public sealed class RegisterOptions
        {
            internal Type ImplementationType { get; }
            internal bool Singleton { get; private set; }
            internal object Instance { get; set; }

            internal RegisterOptions(Type implementationType, bool singleton)
            {
                ImplementationType = implementationType;
                Singleton = singleton;
            }

            public RegisterOptions AsSingleton()
            {
                Singleton = true;
                return this;
            }
        }
    }

    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type, Exception innerException = null)
            : base("Unable to resolve type: " + type.FullName, innerException)
        {
        }
    }
}
