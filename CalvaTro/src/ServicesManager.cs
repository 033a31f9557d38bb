namespace CalvaTro
{
    using System;
    using Logger;
    using System.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// Provides a service container.
    /// </summary>
    public class ServicesManager : AppDisposable
    {
        /// <summary>
        /// One process-wide container; its dictionaries are not locked.
        /// </summary>
        public static readonly ServicesManager Instance = new ServicesManager();

        private readonly Dictionary<Type, Type> registerdTypes = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Prevents external instantiation.
        /// </summary>
        private ServicesManager()
        {
        }

        /// <summary>
        /// Gets the service registered for the referenced type.
        /// </summary>
        /// <param name="type">The service type.</param>
        /// <returns>An instance of the service or null if no service has been registered for the referenced type.</returns>
        public object GetService(Type type)
        {
            // Instances win over registered types, so a singleton registered for a type hides any
            // implementation type registered for it.
            if (this.services.ContainsKey(type))
            {
                return this.services[type];
            }

            if (this.registerdTypes.ContainsKey(type))
            {
                // Created lazily with the parameterless constructor on first request, then cached,
                // so later calls return the same instance.
                var actualType = this.registerdTypes[type];
                var result = Activator.CreateInstance(actualType);
                this.services.Add(type, result);
                return result;
            }

            // Unknown types give null, not an exception.
            return null;
        }

        /// <summary>
        /// Registers a type as "the right hand implementation" type for the given service type.
        /// </summary>
        /// <remarks>A service may registered once, regardless of the input parameters.</remarks>
        /// <param name="type">Both the object and its type are to be the same.</param>
        public void RegisterService(Type type)
        {
            this.RegisterService(type, type);
        }

        /// <summary>
        /// Registers a type as "the right hand implementation" type for the given service type.
        /// </summary>
        /// <remarks>A service may registered once, regardless of the input parameters.</remarks>
        /// <param name="registeredType">Usually an interface - defines which service should be obtaiend by calling RequestService or GetService methods.</param>
        /// <param name="objectType">The exact object type that will be returned.</param>
        public void RegisterService(Type registeredType, Type objectType)
        {
            // A second registration of the same registeredType throws ArgumentException from
            // Dictionary.Add. objectType is not checked against registeredType.
            this.registerdTypes.Add(registeredType, objectType);
        }

        /// <summary>
        /// Registers an instance to a service container.
        /// </summary>
        /// <typeparam name="T">The type of the service.</typeparam>
        /// <param name="instance">The instance to return.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Reviewed. Suppression is OK here.")]
        public void RegisterSingleton<T>(T instance)
        {
            // Keyed by the static type T, not the runtime type: RegisterSingleton<IFoo>(foo) is
            // found only as IFoo.
            Type type = typeof(T);

            // A replaced instance is removed and disposed even if callers still hold it. A failing
            // Dispose is logged, and the new instance is stored anyway.
            if (this.services.ContainsKey(type) == true)
            {
                // Let dispose the previously-registered singleton
                try
                {
                    var oldInstance = this.services[type];
                    this.services.Remove(type);
                    IDisposable d = oldInstance as IDisposable;
                    if (d != null)
                    {
                        d.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogException(ex);
                }
            }

            this.services[type] = instance;
        }

        /// <summary>
        /// Clean up instance.
        /// </summary>
        protected override void CleanUp()
        {
            // Keys are copied first, because removing entries while enumerating Keys would throw.
            var types = this.services.Keys.ToArray();
            foreach (var type in types)
            {
                var t = this.services[type];
                this.services.Remove(type);
                IDisposable dispose = t as IDisposable;

                // A failing Dispose is logged, and the remaining services are still disposed. Type
                // registrations are kept.
                try
                {
                    if (dispose != null)
                    {
                        dispose.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogException(ex);
                }
            }
        }
    }
}
