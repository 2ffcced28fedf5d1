// Stand-in for Prism.DryIoc.Forms (namespace Prism.DryIoc): PrismApplication on a DryIoc container,
// the container extension Prism resolves from, and GetContainer() giving that DryIoc container.
using Prism.Ioc;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication() : this(null) { }

        protected PrismApplication(IPlatformInitializer platformInitializer) : base(platformInitializer) { }

        /// <summary>
        /// This uses DryIoc's default constructor selection, which fails on a type with several
        /// public constructors, whereas Prism's own rules pick the one whose arguments resolve.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension() =>
            new DryIocContainerExtension(new global::DryIoc.Container(rules => rules.WithConcreteTypeDynamicRegistrations()));
    }

    /// <summary>Prism's container over DryIoc: a later registration of a type replaces the earlier one.</summary>
    public class DryIocContainerExtension : IContainerExtension
    {
        public DryIocContainerExtension(global::DryIoc.IContainer container)
        {
            Instance = container;
        }

        public global::DryIoc.IContainer Instance { get; }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance, global::DryIoc.IfAlreadyRegistered.Replace);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.Register(from, to, global::DryIoc.Reuse.Singleton, global::DryIoc.IfAlreadyRegistered.Replace);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.Register(from, to, global::DryIoc.Reuse.Transient, global::DryIoc.IfAlreadyRegistered.Replace);
            return this;
        }

        public bool IsRegistered(Type type) => Instance.IsRegistered(type);

        public object Resolve(Type type) => Instance.Resolve(type, global::DryIoc.IfUnresolved.Throw, null);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) =>
            Instance.Resolve(type, global::DryIoc.IfUnresolved.Throw, parameters.Select(p => p.Instance).ToArray());
    }

    public static class PrismIocExtensions
    {
        /// <summary>The DryIoc container Prism itself resolves from.</summary>
        public static global::DryIoc.IContainer GetContainer(this IContainerRegistry containerRegistry) =>
            ((DryIocContainerExtension)containerRegistry).Instance;
    }
}
