// Stand-in for the DryIoc container (package DryIoc v4, namespace DryIoc), which NuGet does not serve
// here. Only what the app calls: a container of registrations by service type (instances, or types
// built by constructor injection, transient or singleton), resolve/unregister/dispose, and the
// rules the app and the Prism stand-in set.
using System.Reflection;

namespace DryIoc
{
    public interface IResolver : IServiceProvider
    {
        /// <summary>Resolves the service; args are used first for constructor parameters of a matching type.</summary>
        object Resolve(Type serviceType, IfUnresolved ifUnresolved, object[] args);
    }

    public interface IRegistrator
    {
        void Register(Type serviceType, Type implementationType, IReuse reuse, IfAlreadyRegistered ifAlreadyRegistered);
        void RegisterInstance(Type serviceType, object instance, IfAlreadyRegistered ifAlreadyRegistered);
        bool IsRegistered(Type serviceType);
        void Unregister(Type serviceType);
    }

    public interface IContainer : IResolver, IRegistrator, IDisposable
    {
    }

    public enum IfUnresolved { Throw, ReturnDefault }

    /// <summary>AppendNotKeyed adds a second default registration, after which Resolve throws.</summary>
    public enum IfAlreadyRegistered { AppendNotKeyed, Replace }

    public interface IReuse { }

    public static class Reuse
    {
        public static readonly IReuse Transient = new ReuseKind();
        public static readonly IReuse Singleton = new ReuseKind();

        private sealed class ReuseKind : IReuse { }
    }

    public sealed class Rules
    {
        public static readonly Rules Default = new Rules(Reuse.Transient, false);

        private Rules(IReuse defaultReuse, bool concreteTypeDynamicRegistrations)
        {
            DefaultReuse = defaultReuse;
            ConcreteTypeDynamicRegistrations = concreteTypeDynamicRegistrations;
        }

        public IReuse DefaultReuse { get; }

        /// <summary>Unregistered concrete classes are built (transient) instead of failing.</summary>
        public bool ConcreteTypeDynamicRegistrations { get; }

        public Rules WithDefaultReuse(IReuse reuse) => new Rules(reuse ?? Reuse.Transient, ConcreteTypeDynamicRegistrations);

        public Rules WithConcreteTypeDynamicRegistrations() => new Rules(DefaultReuse, true);
    }

    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message) : base(message) { }
    }

    public class Container : IContainer
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Registration>> _registrations = new Dictionary<Type, List<Registration>>();

        public Container() : this(rules => rules) { }

        public Container(Func<Rules, Rules> configure)
        {
            Rules = configure(Rules.Default);
        }

        public Rules Rules { get; }

        /// <summary>
        /// No check for a disposable type registered as transient here, while DryIoc's default
        /// rules throw on that.
        /// </summary>
        public void Register(Type serviceType, Type implementationType, IReuse reuse, IfAlreadyRegistered ifAlreadyRegistered)
        {
            Add(serviceType, new Registration { ImplementationType = implementationType, Reuse = reuse ?? Rules.DefaultReuse }, ifAlreadyRegistered);
        }

        public void RegisterInstance(Type serviceType, object instance, IfAlreadyRegistered ifAlreadyRegistered)
        {
            Add(serviceType, new Registration { ImplementationType = instance?.GetType(), Reuse = Reuse.Singleton, Instance = instance, HasInstance = true }, ifAlreadyRegistered);
        }

        private void Add(Type serviceType, Registration registration, IfAlreadyRegistered ifAlreadyRegistered)
        {
            lock (_lock)
            {
                if (!_registrations.TryGetValue(serviceType, out var list) || ifAlreadyRegistered == IfAlreadyRegistered.Replace)
                    _registrations[serviceType] = list = new List<Registration>();
                list.Add(registration);
            }
        }

        public bool IsRegistered(Type serviceType)
        {
            lock (_lock)
                return _registrations.TryGetValue(serviceType, out var list) && list.Count > 0;
        }

        /// <summary>Removes every registration of the type; nothing happens when there is none. Nothing is disposed.</summary>
        public void Unregister(Type serviceType)
        {
            lock (_lock)
                _registrations.Remove(serviceType);
        }

        public object GetService(Type serviceType) => Resolve(serviceType, IfUnresolved.ReturnDefault, null);

        public object Resolve(Type serviceType, IfUnresolved ifUnresolved, object[] args)
        {
            Registration registration = null;
            lock (_lock)
            {
                if (_registrations.TryGetValue(serviceType, out var list) && list.Count > 0)
                {
                    if (list.Count > 1)
                        throw new ContainerException($"Unable to resolve {serviceType}: {list.Count} default registrations found.");
                    registration = list[0];
                }
            }

            if (registration == null)
            {
                if (Rules.ConcreteTypeDynamicRegistrations && IsBuildable(serviceType))
                    return Create(serviceType, args, ifUnresolved);
                if (ifUnresolved == IfUnresolved.ReturnDefault)
                    return null;
                throw new ContainerException($"Unable to resolve {serviceType}: it is not registered.");
            }

            if (registration.HasInstance)
                return registration.Instance;
            if (registration.Reuse != Reuse.Singleton)
                return Create(registration.ImplementationType, args, ifUnresolved);

            lock (registration)
            {
                if (!registration.HasInstance)
                {
                    var created = Create(registration.ImplementationType, args, ifUnresolved);
                    if (created == null)
                        return null;
                    registration.Instance = created;
                    registration.HasInstance = true;
                }
                return registration.Instance;
            }
        }

        private static bool IsBuildable(Type type) =>
            type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && type != typeof(string)
            && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;

        /// <summary>
        /// Constructor injection: the public constructor with the most parameters that can all be
        /// had (from args by type, from the registrations, or their default value) is called.
        /// </summary>
        private object Create(Type type, object[] args, IfUnresolved ifUnresolved)
        {
            // With several public constructors this stub picks the longest one it can fill, while
            // DryIoc by default throws unless a constructor selection rule is set.
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var values = new object[parameters.Length];
                var resolved = true;
                for (int i = 0; i < parameters.Length && resolved; i++)
                {
                    var parameterType = parameters[i].ParameterType;
                    var arg = args?.FirstOrDefault(a => a != null && parameterType.IsInstanceOfType(a));
                    if (arg != null)
                        values[i] = arg;
                    else if (IsRegistered(parameterType))
                        values[i] = Resolve(parameterType, IfUnresolved.Throw, null);
                    else if (parameters[i].HasDefaultValue)
                        values[i] = parameters[i].DefaultValue;
                    else
                        resolved = false;
                }
                if (resolved)
                    return constructor.Invoke(values);
            }

            if (ifUnresolved == IfUnresolved.ReturnDefault)
                return null;
            throw new ContainerException($"Unable to resolve {type}: no public constructor has all its parameters registered.");
        }

        /// <summary>Disposes the disposable instances still registered (given or created), and forgets every registration.</summary>
        public void Dispose()
        {
            // Disposes in dictionary order, while DryIoc disposes singletons in reverse order of
            // their creation.
            List<IDisposable> disposables;
            lock (_lock)
            {
                disposables = _registrations.Values.SelectMany(list => list)
                    .Select(r => r.Instance).OfType<IDisposable>().Distinct().ToList();
                _registrations.Clear();
            }
            foreach (var disposable in disposables)
                disposable.Dispose();
        }

        private sealed class Registration
        {
            public Type ImplementationType;
            public IReuse Reuse;
            public object Instance;
            public bool HasInstance;
        }
    }
}
