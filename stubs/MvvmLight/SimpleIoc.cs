// Stand-in für MVVM Light 5 (GalaSoft.MvvmLight.Ioc.SimpleIoc): ein kleiner IoC-Container mit Konstruktor-Injektion,
// zugleich der Service-Locator (CommonServiceLocator) hinter ServiceLocator.Current.
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace GalaSoft.MvvmLight.Ioc
{
    public class SimpleIoc : ServiceLocatorImplBase
    {
        private static SimpleIoc _default;
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly object _lock = new object();

        public static SimpleIoc Default => _default ?? (_default = new SimpleIoc());

        /// <summary>Meldet eine Klasse an; eine schon angemeldete bleibt, wie sie ist (samt ihrer Instanz).</summary>
        public void Register<TClass>() where TClass : class => Register<TClass, TClass>();

        public void Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface
        {
            Add(typeof(TInterface), () => Create(typeof(TClass)));
        }

        public void Register<TClass>(Func<TClass> factory) where TClass : class
        {
            Add(typeof(TClass), factory);
        }

        /// <summary>Meldet die Klasse ab und verwirft ihre Instanz; ein neues Register gibt danach eine neue.</summary>
        public void Unregister<TClass>() where TClass : class
        {
            lock (_lock)
            {
                _factories.Remove(typeof(TClass));
                _instances.Remove(typeof(TClass));
            }
        }

        private void Add(Type type, Func<object> factory)
        {
            lock (_lock)
            {
                if (!_factories.ContainsKey(type))
                {
                    _factories.Add(type, factory);
                }
            }
        }

        /// <summary>Eine Instanz je angemeldetem Typ, beim ersten Abruf erzeugt.</summary>
        protected override object DoGetInstance(Type serviceType, string key)
        {
            Func<object> factory;
            lock (_lock)
            {
                if (_instances.TryGetValue(serviceType, out var instance))
                {
                    return instance;
                }
                if (!_factories.TryGetValue(serviceType, out factory))
                {
                    throw new ActivationException("Typ nicht angemeldet: " + serviceType.FullName);
                }
            }
            var created = factory();
            lock (_lock)
            {
                if (_instances.TryGetValue(serviceType, out var instance))
                {
                    return instance;
                }
                if (_factories.ContainsKey(serviceType))
                {
                    _instances[serviceType] = created;
                }
            }
            return created;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return new[] { DoGetInstance(serviceType, null) };
        }

        /// <summary>Ruft den Konstruktor mit den meisten Parametern auf; jeder Parameter kommt aus dem Container.</summary>
        private object Create(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => GetInstance(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>Der alte Namespace von CommonServiceLocator 1.x; reicht an das Paket CommonServiceLocator 2 weiter.</summary>
    public static class ServiceLocator
    {
        public static IServiceLocator Current => CommonServiceLocator.ServiceLocator.Current;

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider);
        }
    }
}
